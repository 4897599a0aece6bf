using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

///<summary>
/// <c>PowerListHandler</c> class displays the active power ups of a source.
///</summary>
public class PowerListHandler : MonoBehaviour {
    public GameObject Source;
    public GameObject Prefab;

    GameObject _list;

    List<GameObject> _icons;

    ///<summary>
    /// <c>Start</c> runs at the start of the object's script.
    ///</summary>
    void Start()
    {
        Source = null;
        _list = gameObject.transform.Find("Text").gameObject;

        _icons = new List<GameObject>();
    }

    ///<summary>
    /// <c>AddSource</c> sets the power-up source whose list is displayed.
    ///</summary>
    public void AddSource(GameObject source)
    {
        Source = source;
    }

    ///<summary>
    /// <c>Update</c> runs once per frame.
    ///</summary>
    void Update()
    {
        if (Source != null)
        {
            UpdatePowerList();
        }
    }

    ///<summary>
    /// <c>UpdatePowerList</c> renders all of the source's active power-ups onto the power-up list.
    ///</summary>
    public void UpdatePowerList()
    {
        List<BuffBase> list = Source.GetComponent<BuffList>()._list;

        if (list == null)
            return;

        while (_icons.Count < list.Count)
        {
            GameObject instance = Instantiate (Prefab, Vector3.zero, default(Quaternion));
            instance.transform.SetParent(gameObject.transform);
            GOMacros.SetScale(instance, 1, 1, 1);
            _icons.Add(instance);
        }

        Vector3 pos = new Vector3(0, 0, 10);

        for (int i = 0; i < list.Count; i++)
        {
            _icons[i].SetActive(true);
            _icons[i].transform.Find("Icon").gameObject.GetComponent<Image>().sprite = list[i].DisplayIcon;
            _icons[i].transform.Find("Ammo").Find("Text").gameObject.GetComponent<Text>().text = list[i].DisplayText;
            _icons[i].GetComponent<RectTransform> ().anchoredPosition3D = pos;
            pos.x += 80;
        }

        for (int i = list.Count; i < _icons.Count; i++)
        {
            _icons[i].SetActive(false);
        }
    }
}
