/*
 * Fills a scroll view's Content with one slot per non-hidden achievement when the object starts,
 * then asks the CarouselFilmLayer on the same object to lay them out. Start finds Content and
 * calls drawAchievements, which copies the achievement table, reorders it by progress or at random
 * when asked, and creates AchievementSlot prefabs that AchievementManager fills by id.
 */
using UnityEngine;

public class AchievementLoader : MonoBehaviour
{
    GameObject _content;
    /// <summary>
    /// Holds a SortType value as an int. ORDERED (0) draws every visible achievement, while
    /// PROGRESS and RANDOM draw at most three.
    /// </summary>
    public int SortingType = (int)SortType.ORDERED;

    enum SortType
    {
        ORDERED,
        PROGRESS,
        RANDOM,
    };

    void Start()
    {
        _content = gameObject.transform.Find("Viewport").Find("Content").gameObject;
        drawAchievements();
    }


    void drawAchievements()
    {
        Object slotPrefab = AssetManager.Instance.Load("UI/AchievementSlot");
        // Copied so the Clear in the sort helpers empties only this local dictionary, not the one
        // GetAchievements returned.
        var achievementData = new System.Collections.Generic.Dictionary<string, AchievementManager.AchievementData>(AchievementManager.Instance.GetAchievements());
        if (SortingType == (int)SortType.PROGRESS)
        {
            sortByProgress(ref achievementData);
        }
        if (SortingType == (int)SortType.RANDOM)
        {
            sortByRandom(ref achievementData);
        }
        
        int count = 0;
        foreach (var pair in achievementData)
        {
            // Hidden entries are skipped before counting, so they never use up one of the three
            // slots.
            if (pair.Value.hidden)
            {
                continue;
            }
            GameObject slot = (GameObject)Instantiate(slotPrefab);
            slot.transform.SetParent(_content.transform);
            // SetParent keeps the world transform, so the slot's local scale can differ from the
            // prefab's; it is set back to 1.
            GOMacros.SetScale(slot, 1, 1, 1);
            AchievementManager.Instance.UpdatePrefab(slot, pair.Value.id);
            count++;
            if(count==3 && SortingType != (int)SortType.ORDERED)
            {
                break;
            }
        };

        // Waits 0.016 s, about one frame at 60 fps, so DrawItems runs after the new slots sit
        // under Content.
        LeanTween.delayedCall(0.016f, delegate
        {
            gameObject.GetComponent<CarouselFilmLayer>().DrawItems();

        });
    }

    void sortByProgress(ref System.Collections.Generic.Dictionary<string, AchievementManager.AchievementData> original)
    {
        System.Collections.Generic.List<AchievementManager.AchievementData> newList = new System.Collections.Generic.List<AchievementManager.AchievementData>(original.Values);

        // Moves each element toward the front while its ratio is larger, giving descending
        // progress/nearestTier order; e.g. ratios 0.2, 0.9, 0.5 end as 0.9, 0.5, 0.2.
        for (int i = 0; i < newList.Count - 1; i++)
        {
            for (int j = i + 1; j > 0; j--)
            {
                float firstProg = (float)newList[j-1].progress / newList[j-1].nearestTier();
                float secondProg = (float)newList[j].progress / newList[j].nearestTier();
                if (firstProg < secondProg)
                {
                    AchievementManager.AchievementData tmp = newList[j-1];
                    newList[j-1] = newList[j];
                    newList[j] = tmp;
                }
            }
        }

        original.Clear();
        foreach(var elem in newList)
        {
            original.Add(elem.id, elem);
        }
    }

    void sortByRandom(ref System.Collections.Generic.Dictionary<string, AchievementManager.AchievementData> original)
    {
        System.Collections.Generic.List<AchievementManager.AchievementData> newList = new System.Collections.Generic.List<AchievementManager.AchievementData>(original.Values);

        for (int i = 0; i < newList.Count - 1; i++)
        {
            for (int j = i + 1; j > 0; j--)
            {
                // Each adjacent pair is swapped on a coin flip, so the order differs from call to
                // call.
                if(Random.Range(0f, 1f) < 0.5f)
                {
                    AchievementManager.AchievementData tmp = newList[j - 1];
                    newList[j-1] = newList[j];
                    newList[j] = tmp;
                }
                
            }
        }

        original.Clear();
        foreach (var elem in newList)
        {
            // Entries whose progress has reached nearestTier are dropped, so random mode lists
            // only unfinished achievements.
            if (elem.progress >= elem.nearestTier())
                continue;

            original.Add(elem.id, elem);
        }
    }

    // Update is called once per frame
	void Update () {
	
	}
}
