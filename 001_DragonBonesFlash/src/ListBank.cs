/*
 * Serves a fixed list of ten numbers as strings through a static instance set in Awake.
 */
using UnityEngine;

public class ListBank : MonoBehaviour {
    public static ListBank Instance;
    int[] contents = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

    void Awake () {
        Instance = this;
    }

    public string getListContent( int index ) {
        // An index outside 0-9 throws.
        return contents[index].ToString();
    }

    public int getListLength() {
        return contents.Length;
    }
}
