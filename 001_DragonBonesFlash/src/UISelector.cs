/*
 * Draws a cursor image on whatever the EventSystem has selected, for controller navigation with
 * Rewired player 0. Each Update reads the current selection, remembers the last non-null one and
 * reattaches the cursor when the selection changes. The cursor stays hidden until a joystick is
 * found at start or any button is pressed. When the new selection lies outside its enclosing Mask,
 * a scroll list or carousel is stepped in the direction of the stick. Selections are saved and
 * restored around popups, and helpers wire explicit navigation links between Selectables.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;

using System.Collections.Generic;

public class UISelector : MonoBehaviour
{
    public GameObject CurrentSelected;
    /// <summary>
    /// Last non-null selection, kept so SelectOnPopup can record where to return even on a frame
    /// where nothing is selected.
    /// </summary>
    private GameObject _lastValidSelection;


    /// <summary>
    /// Created lazily by reParent and then reused, moving from parent to parent.
    /// </summary>
    private GameObject _selectImage = null;
    /// <summary>
    /// Set from the joystick count in Start and switched on by any button press; nothing in this
    /// class sets it back to false.
    /// </summary>
    bool _cursorActive = false;

    /// <summary>
    /// Maps each popup to the selection that was active before it opened.
    /// </summary>
    Dictionary<GameObject, GameObject> _lastSelectPerObject;

    Player _rePlayer;

    /// <summary>
    /// Set in Start, so the most recently started UISelector is the one reached through Instance.
    /// </summary>
    public static UISelector Instance;

    
    void Start()
    {
        Instance = this;


        _rePlayer = ReInput.players.GetPlayer(0);


        _lastSelectPerObject = new Dictionary<GameObject, GameObject>();

        EventSystem.current.SetSelectedGameObject(EventSystem.current.firstSelectedGameObject);
        CurrentSelected = EventSystem.current.currentSelectedGameObject;

        // Limits repeated navigation steps from a held input to three per second.
        gameObject.GetComponent<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>().inputActionsPerSecond = 3f;
        

        // Runs before _cursorActive is computed, so the cursor is created and attached but left
        // hidden; a later reParent shows it once _cursorActive is true.
        reParent();

        _cursorActive = ReInput.controllers.joystickCount > 0;
    }


    void Update()
    {
        if (_rePlayer.GetAnyButtonDown())
        {
            _cursorActive = true;
        }

        CurrentSelected = EventSystem.current.currentSelectedGameObject;

        if (CurrentSelected != null)
            _lastValidSelection = CurrentSelected;
        
        // Skipped while nothing is selected, so the cursor stays on its previous parent.
        if (CurrentSelected != null)
            reParent();



    }

    void reParent()
    {
        
        if (_selectImage == null)
        {
            _selectImage = Instantiate((GameObject)AssetManager.Instance.Load("UI/UISelectorCurrent"));
            _selectImage.name = "UISelectorCurrent";
        }

        if (CurrentSelected == null && _selectImage == null)
        {
            return;
        }
        else if (CurrentSelected == null && _cursorActive)
        {
            // With no selection the cursor is only shown, not moved.
            _selectImage.SetActive(_cursorActive);
            return;

        }
        else
        {
            if (_selectImage?.activeSelf == false && _cursorActive)
            {
                _selectImage.SetActive(_cursorActive);
            }

            // Reattaches only when the selection changed, using the offset and scale from a
            // UISelectorProp on the target, or (0, -30, 0) at half scale without one.
            if (_selectImage?.transform?.parent != CurrentSelected?.transform)
            {
                _selectImage.transform.SetParent(CurrentSelected.transform, false);
                
                UISelectorProp prop = CurrentSelected.GetComponent<UISelectorProp>();
                if (prop != null)
                {
                    _selectImage.transform.localPosition = prop.Position;
                    _selectImage.transform.localScale = prop.Scale;
                }
                else
                {
                    _selectImage.transform.localPosition = new Vector3(0f, -30f, 0f);
                    _selectImage.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                }
                
                // Must follow the reparent, because checkScrolling searches for a Mask up the
                // cursor's new parent chain.
                checkScrolling();
                _selectImage.SetActive(_cursorActive);
                
            }

            // An unparented cursor has nothing to mark, so it is hidden.
            if (_selectImage.transform.parent == null && _selectImage.activeSelf)
            {
                Debug.Log("DESELECT");
                _selectImage.SetActive(false);
            }


        }


    }

    /// <summary>
    /// Projects the selection's centre to screen space and tests it against the nearest Mask's
    /// rect; only a selection outside the visible area triggers a scroll.
    /// </summary>
    private void checkScrolling()
    {

        Mask mask = _selectImage.GetComponentInParent<Mask>();
        if (mask == null)
            return;

        Vector2 ssMask = RectTransformUtility.WorldToScreenPoint(Camera.main, mask.GetComponent<RectTransform>().position);
        Vector2 ssSelection = RectTransformUtility.WorldToScreenPoint(Camera.main, CurrentSelected.GetComponent<RectTransform>().position);
        
        bool isInMask = RectTransformUtility.RectangleContainsScreenPoint(mask.GetComponent<RectTransform>(), ssSelection, Camera.main);

        if (isInMask)
            return;

        scrollParent(mask.gameObject);

    }

    /// <summary>
    /// Reads the stick at the moment the selection moved past the mask, with a 0.2 dead zone. Up or
    /// right moves a ListPositionCtrl below the mask by -1 and snaps a CarouselFilmLayer above it
    /// back one; down or left does the opposite. When both components exist, both are moved.
    /// </summary>
    private void scrollParent(GameObject mask)
    {
        ListPositionCtrl listCtrl = mask.GetComponentInChildren<ListPositionCtrl>();
        if (listCtrl)
        {

            if (_rePlayer.GetAxis("UIVertical") > 0.2f || _rePlayer.GetAxis("UIHorizontal") > 0.2f)
            {
                listCtrl.moveContentBy(-1);
            }
            else if (_rePlayer.GetAxis("UIVertical") < -0.2f || _rePlayer.GetAxis("UIHorizontal") < -0.2f)
            {
                listCtrl.moveContentBy(1);

            }

        }

        CarouselFilmLayer listLayer = mask.GetComponentInParent<CarouselFilmLayer>();
        if (listLayer)
        {

            if (_rePlayer.GetAxis("UIVertical") > 0.2f || _rePlayer.GetAxis("UIHorizontal") > 0.2f)
            {
                listLayer.snapPrev(1);
            }
            else if (_rePlayer.GetAxis("UIVertical") < -0.2f || _rePlayer.GetAxis("UIHorizontal") < -0.2f)
            {
                listLayer.snapNext(1);
            }

        }
    }

    public void Select(GameObject obj)
    {
        EventSystem.current.SetSelectedGameObject(obj);
    }

    /// <summary>
    /// Nothing is recorded when newSelect is null; a second call for the same popup overwrites the
    /// saved selection.
    /// </summary>
    public void SelectOnPopup(GameObject popup, GameObject newSelect)
    {
        if (newSelect != null)
        {
            _lastSelectPerObject[popup] = _lastValidSelection;
            Debug.Log("LAST SELECTED: " + _lastSelectPerObject[popup]);
            EventSystem.current.SetSelectedGameObject(newSelect);
        }
    }

    /// <summary>
    /// Expects an earlier SelectOnPopup call for this popup with a non-null selection, otherwise
    /// the dictionary lookup throws.
    /// </summary>
    public void ReselectOnClose(GameObject popup)
    {
        Debug.Log("RESELECT LAST: " + _lastSelectPerObject[popup]);
        EventSystem.current.SetSelectedGameObject(_lastSelectPerObject[popup]);

    }



    /// <summary>
    /// Navigation is a struct, so it is copied, edited and assigned back; with mirror, dest's down
    /// link points back to src. Both objects need a Selectable.
    /// </summary>
    public void SetNavUp(GameObject src, GameObject dest, bool mirror = true)
    {
        Navigation srcNav = src.GetComponent<Selectable>().navigation;
        srcNav.selectOnUp = dest.GetComponent<Selectable>();
        src.GetComponent<Selectable>().navigation = srcNav;

        if (mirror)
        {
            Navigation destNav = dest.GetComponent<Selectable>().navigation;
            destNav.selectOnDown = src.GetComponent<Selectable>();
            dest.GetComponent<Selectable>().navigation = destNav;
        }

    }

    /// <summary>
    /// Same as SetNavUp with the directions swapped: src goes down to dest, and the mirror link
    /// leads dest up to src.
    /// </summary>
    public void SetNavDown(GameObject src, GameObject dest, bool mirror = true)
    {
        Navigation srcNav = src.GetComponent<Selectable>().navigation;
        srcNav.selectOnDown = dest.GetComponent<Selectable>();
        src.GetComponent<Selectable>().navigation = srcNav;

        if (mirror)
        {
            Navigation destNav = dest.GetComponent<Selectable>().navigation;
            destNav.selectOnUp = src.GetComponent<Selectable>();
            dest.GetComponent<Selectable>().navigation = destNav;
        }

    }

    /// <summary>
    /// Links src left to dest; the mirror link leads dest right back to src.
    /// </summary>
    public void SetNavLeft(GameObject src, GameObject dest, bool mirror = true)
    {
        Navigation srcNav = src.GetComponent<Selectable>().navigation;
        srcNav.selectOnLeft = dest.GetComponent<Selectable>();
        src.GetComponent<Selectable>().navigation = srcNav;

        if (mirror)
        {
            Navigation destNav = dest.GetComponent<Selectable>().navigation;
            destNav.selectOnRight = src.GetComponent<Selectable>();
            dest.GetComponent<Selectable>().navigation = destNav;
        }

    }

    /// <summary>
    /// Links src right to dest; the mirror link leads dest left back to src.
    /// </summary>
    public void SetNavRight(GameObject src, GameObject dest, bool mirror = true)
    {
        Navigation srcNav = src.GetComponent<Selectable>().navigation;
        srcNav.selectOnRight = dest.GetComponent<Selectable>();
        src.GetComponent<Selectable>().navigation = srcNav;

        if (mirror)
        {
            Navigation destNav = dest.GetComponent<Selectable>().navigation;
            destNav.selectOnLeft = src.GetComponent<Selectable>();
            dest.GetComponent<Selectable>().navigation = destNav;
        }

    }

}
