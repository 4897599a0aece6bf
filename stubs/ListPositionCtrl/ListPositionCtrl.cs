/*
 * Stand-in for the circular list's controller. Its list boxes are the children of the object it
 * sits on; it keeps each box's starting place as a slot on the ring, and moveContentBy turns the
 * ring: every box moves the given number of slots, the last wrapping round to the first, and the
 * centred content index moves with it. Nothing is drawn or animated.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListPositionCtrl : MonoBehaviour
{
    /// <summary>Index, counted round the ring, of the content that stands in the first slot.</summary>
    public int centeredContentID;

    readonly List<Transform> m_Boxes = new List<Transform>();
    readonly List<Vector3> m_Slots = new List<Vector3>();

    void Start()
    {
        TakeSlots();
    }

    void TakeSlots()
    {
        if (m_Boxes.Count > 0) return;
        foreach (Transform box in transform)
        {
            m_Boxes.Add(box);
            m_Slots.Add(box.localPosition);
        }
    }

    /// <summary>Turns the ring by the given number of boxes; a positive number brings later content forward.</summary>
    public void moveContentBy(int boxes)
    {
        TakeSlots();
        int n = m_Boxes.Count;
        if (n == 0) return;
        centeredContentID = ((centeredContentID + boxes) % n + n) % n;
        for (int i = 0; i < n; i++)
        {
            if (m_Boxes[i] == null) continue;
            int slot = ((i - centeredContentID) % n + n) % n;
            m_Boxes[i].localPosition = m_Slots[slot];
        }
    }
}
