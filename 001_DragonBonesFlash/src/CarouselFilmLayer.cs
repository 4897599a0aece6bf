/*
 * Shows the Content object's direct children as a looping carousel in which only the current item
 * and its wrapped neighbours are active, inside a strip three viewport lengths long. DrawItems
 * collects and hides the children, then onSnapEnd centres the strip and lays out previous, current
 * and next. Touch handlers, the step methods or SnapToIndex change _currentIndex and call snap,
 * which locks input and sets a normalized target. Update eases the ScrollRect there and on arrival
 * calls onSnapEnd to recentre around the new item. DrawItems needs Start to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CarouselFilmLayer : MonoBehaviour {
  // This script controls the moving of carousel items horizontally or vertically

  public int PageSize = 1;
  /// <summary>
  /// Read only in OnTouchMoved: any value but -1 keeps drags tracked even when there are no more
  /// items than PageSize.
  /// </summary>
  public int MainIndex = 0;
  public bool DrawImmediately = true;

  public bool IsHorizontal = true;

  private int _currentIndex;
  /// <summary>
  /// Starts at -1 so the first Update sends OnAutoSelect; GetAutoItem needs that Update to have
  /// run.
  /// </summary>
  private int _autoIndex;

  private int _itemSize;

  private GameObject _viewPort; // parent object of the whole carousel layer
  private GameObject _contentLayer; // content layer that contains the carousel film items

  private RectTransform _viewTransform;
  private RectTransform _contentTransform;

  /// <summary>
  /// Content positions at drag start and at the latest move; their difference on the scroll axis
  /// decides whether a release steps. snap stores the same value in both.
  /// </summary>
  private Vector2 _contentStartPos;
  private Vector2 _contentEndPos;

  private ScrollRect _scrollRect;
  private Vector2 _snapTarget;

  private List<GameObject> _items;

  private bool _snapH;
  private bool _snapV;

  private bool _isScrolling;

  public Button PrevButton;
  public Button NextButton;
  
  public List<GameObject> GetItems(){
    return _items;
  }

  public GameObject GetCurrentItem(){
    return _items[_currentIndex];
  }
  
  public GameObject GetAutoItem(){
    return _items[_autoIndex];
  }

  void Awake(){
    _currentIndex = 0;
    _autoIndex = -1;
    _items = new List<GameObject>();
  }

  void Start()
  {
    _viewPort = this.gameObject.transform.Find("Viewport").gameObject;
    _viewTransform = _viewPort.GetComponent<RectTransform>();
    _contentLayer = _viewPort.transform.Find("Content").gameObject;
    _contentTransform = _contentLayer.GetComponent<RectTransform>();
    _scrollRect = this.gameObject.GetComponent<ScrollRect>();

    if (DrawImmediately)
    {
      DrawItems();
    }
  }

  void Update(){
    // Lerp factor per frame: elasticity 0.1 at 60 fps gives about 0.25, closing a quarter of the
    // remaining gap each frame until it is within 0.001.
    float smooth = 150f * _scrollRect.elasticity * Time.deltaTime;
    bool snapEnd = false;
    
    if(_snapH){
      _scrollRect.horizontalNormalizedPosition = Mathf.Lerp(_scrollRect.horizontalNormalizedPosition, _snapTarget.x, smooth);
      if (Mathf.Abs(_scrollRect.horizontalNormalizedPosition-_snapTarget.x) < 0.001f){
        _snapH = false;
        snapEnd = true;
      }
    }
    if(_snapV){
      _scrollRect.verticalNormalizedPosition = Mathf.Lerp(_scrollRect.verticalNormalizedPosition, _snapTarget.y, smooth);
      if (Mathf.Abs(_scrollRect.verticalNormalizedPosition-_snapTarget.y) < 0.001f){
        _snapV = false;
        snapEnd = true;
      }
    }
    
    if(snapEnd){
      onSnapEnd();
      _scrollRect.enabled = true;
      this.gameObject.GetComponent<EventTrigger>().enabled = true;
      if(PrevButton != null){
        PrevButton.enabled = true;
      }
      if(NextButton != null){
        NextButton.enabled = true;
      }
    }

    onAutoSelect();
  }
  private void onAutoSelect(){
    if(_autoIndex == _currentIndex) return;
    _autoIndex = _currentIndex;

    this.gameObject.SendMessage("OnAutoSelect", SendMessageOptions.DontRequireReceiver);
  }

  /// <summary>
  /// Makes the content 3 × PageSize viewport lengths on the scroll axis and parks it at normalized
  /// 0.5, showing the middle third. Example, viewport 300 wide, PageSize 1: content 900, scroll
  /// range 600, view covers x 300 to 600.
  /// </summary>
  private void resetContentPos(){
    Vector2 fullSize = new Vector2(_viewTransform.rect.width, _viewTransform.rect.height);
    Vector2 pageUnit = new Vector2(fullSize.x / PageSize, fullSize.y / PageSize);

    if(IsHorizontal){
      _contentLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(fullSize.x * PageSize * 3, pageUnit.y);
      _contentLayer.GetComponent<RectTransform>().anchoredPosition = new Vector2(fullSize.x * -PageSize, pageUnit.y);
      _snapTarget.x = 0.5f;
      _scrollRect.horizontalNormalizedPosition = 0.5f;
    } else {
      _contentLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(pageUnit.x, fullSize.y * PageSize * 3);
      _contentLayer.GetComponent<RectTransform>().anchoredPosition = new Vector2(-pageUnit.x, fullSize.y * PageSize);
      _snapTarget.y = 0.5f;
      _scrollRect.verticalNormalizedPosition = 0.5f;
    }
  }

  public void DrawItems(){
    resetContentPos();

    // Inactive children too: a redraw finds the items that the last draw hid
    RectTransform[] childItems = _contentLayer.GetComponentsInChildren<RectTransform>(true);
    _itemSize = 0;
    _items.Clear();

    foreach (RectTransform rt in childItems)
    {
      // Don't process content layer
      if (rt == _contentLayer) continue;
      
      // Only get direct children items
      if (rt.transform.parent != _contentLayer.transform) continue;
      
      _itemSize++;

      float x=0, y=0;
      if(IsHorizontal){
        x = _contentLayer.GetComponent<RectTransform>().rect.width / 2;
        y = 0;
      } else {
        x = 0;
        y = -_contentLayer.GetComponent<RectTransform>().rect.height / 2;
      }
      
      rt.anchoredPosition = new Vector2(x, y);

      _items.Add(rt.gameObject);
      rt.gameObject.SetActive(false);
    }
    
    onSnapEnd();
  }

  /// <summary>
  /// Places current mid-strip with next one page unit after it and previous one before, wrapping at
  /// the ends: with 4 items at index 3, next is 0 and previous 2. Needs at least one item; with
  /// one, all three references are the same object.
  /// </summary>
  private void onSnapEnd(){
    _isScrolling = false;

    resetContentPos();

    GameObject curIt = _items[_currentIndex];
    GameObject nextIt = _currentIndex + 1 < _items.Count ? _items[_currentIndex + 1] : _items[0];
    GameObject prevIt = _currentIndex - 1 >= 0 ? _items[_currentIndex - 1] : _items[_items.Count - 1];

    Vector2 fullSize = new Vector2(_viewTransform.rect.width, _viewTransform.rect.height);
    Vector2 pageUnit = new Vector2(fullSize.x / PageSize, fullSize.y / PageSize);

    foreach(GameObject item in _items){
      item.SetActive(false);
    }

    curIt.SetActive(true);
    nextIt.SetActive(true);
    prevIt.SetActive(true);

    if(IsHorizontal){
      float size = _contentLayer.GetComponent<RectTransform>().rect.width / 2;
      curIt.GetComponent<RectTransform>().anchoredPosition = new Vector2(size, 0);
      nextIt.GetComponent<RectTransform>().anchoredPosition = new Vector2(size + pageUnit.x, 0);
      prevIt.GetComponent<RectTransform>().anchoredPosition = new Vector2(size - pageUnit.x, 0);
    } else {
      float size = -_contentLayer.GetComponent<RectTransform>().rect.height / 2;
      curIt.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, size);
      nextIt.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, size - pageUnit.y);
      prevIt.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, size + pageUnit.y);
    }
  }

  private bool isFirstItem(){
    return _currentIndex == 0;
  }

  private int lastIndex(){
    return _itemSize - 1;
  }

  private bool isLastItem(){
    return _currentIndex == lastIndex();
  }

  /// <summary>
  /// Steps forward by i but clamps at the last item; only a step taken from the last item wraps to
  /// 0. With 5 items: index 3, i = 3 gives 4; index 4 gives 0. snapPrev mirrors this at 0.
  /// </summary>
  public void snapNext(int i){
    if(!isLastItem()){
      _currentIndex = Mathf.Min(lastIndex(), _currentIndex + i);
    } 
    else if(isLastItem()){
      _currentIndex = 0; // reset to first index
    }
    snap();
  }

  public void snapPrev(int i){
    if(!isFirstItem()){
      int newIndex = Mathf.Max(0, _currentIndex - i);
      if(newIndex >= 0){
        _currentIndex = newIndex;
      }
    }
    else if(isFirstItem()){
      _currentIndex = lastIndex(); // reset to last index
    }
    snap();
  }

  /// <summary>
  /// i is stored unchecked and must be a valid _items index, since snap reads _items[i].
  /// </summary>
  public void SnapToIndex(int i){
    _isScrolling = false;
    _currentIndex = i;
    snap();
  }

  /// <summary>
  /// The target comes from the item's anchored position as laid out by onSnapEnd. Horizontal,
  /// viewport 300, PageSize 1: next sits at x 750, so contentPos.x = 600 and the target is 600 /
  /// 600 = 1; current (450) gives 0.5 and previous (150) gives 0.
  /// </summary>
  private void snap(){
    Vector2 contentPos = _contentTransform.anchoredPosition;
    Vector2 fullSize = new Vector2(_viewTransform.rect.width, _viewTransform.rect.height);
    Vector2 pageUnit = new Vector2(fullSize.x / PageSize, fullSize.y / PageSize);

    // Input stays locked while Update eases toward the target and is restored on arrival; an
    // EventTrigger must exist on this object.
    _scrollRect.enabled = false;
    this.gameObject.GetComponent<EventTrigger>().enabled = false;
    if(PrevButton != null){
      PrevButton.enabled = false;
    }
    if(NextButton != null){
      NextButton.enabled = false;
    }
    
    if(IsHorizontal){
      _snapH = true;

      contentPos.x = _items[_currentIndex].GetComponent<RectTransform>().anchoredPosition.x - fullSize.x/2;

      _snapTarget.x = contentPos.x / (fullSize.x * 2);
    }
    else {
      _snapV = true;

      // Vertical items have negative y and normalized 0 is the bottom, hence the +1: next at -750
      // gives -600 / 600 + 1 = 0, current gives 0.5, previous gives 1.
      contentPos.y = _items[_currentIndex].GetComponent<RectTransform>().anchoredPosition.y + fullSize.y/2;

      _snapTarget.y = contentPos.y / (fullSize.y * 2);
      _snapTarget.y = 1f + _snapTarget.y;
    }

    _contentStartPos = contentPos;
    _contentEndPos = contentPos;

    this.gameObject.SendMessage("OnScrollSnap", SendMessageOptions.DontRequireReceiver);
  }

  /// <summary>
  /// With e false, calls OnDeselect on buttons under the content's active children so a press that
  /// became a drag leaves no highlight.
  /// </summary>
  private void setButtonsEnabled(bool e){
    RectTransform[] childItems = _contentLayer.GetComponentsInChildren<RectTransform>();

    foreach (RectTransform rt in childItems)
    {
      Button[] buttons = rt.GetComponentsInChildren<Button>();
      foreach(Button b in buttons){
        if(!e) b.OnDeselect(null);
      }
    }
  }

  public void OnTouchBegan()
  {
    _contentStartPos = _contentTransform.anchoredPosition;
    _isScrolling = true;
  }

  public void OnTouchMoved()
  {
    if(_itemSize > PageSize || MainIndex != -1){
      _contentEndPos = _contentTransform.anchoredPosition;
    }

    float totalDiff=0;
    if(IsHorizontal){
      // Positive means the content moved toward the next item: leftward, or upward when vertical.
      totalDiff = _contentStartPos.x - _contentEndPos.x;
    }
    else{
      totalDiff = _contentEndPos.y - _contentStartPos.y;
    }

    if(totalDiff >= 10){
      // handle if scrolling
      setButtonsEnabled(false);
    }
  }
  public void OnTouchEnded()
  {
    if(!_isScrolling) return;
    _isScrolling = false;

    float totalDiff=0;

    float betweenTotal=0;

    if(IsHorizontal){
      totalDiff = _contentStartPos.x - _contentEndPos.x;
      betweenTotal = _viewTransform.rect.width / PageSize;
    }
    else{
      totalDiff = _contentEndPos.y - _contentStartPos.y;
      betweenTotal = _viewTransform.rect.width / PageSize;
    }

    float index = totalDiff / betweenTotal;

    setButtonsEnabled(true);

    // HACK, sometimes just didnt snap in certain angles
    if(totalDiff > 10){
      snapNext(1);
    }else if(totalDiff < -10){
      snapPrev(1);
    } else {
      snap();
    }
  }

}
