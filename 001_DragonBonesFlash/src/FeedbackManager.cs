using UnityEngine;

public class FeedbackManager 
{
    #region SINGLETON
    private static FeedbackManager _instance;
    public FeedbackManager(){ Trace.Log("NEW FEEDBACK MANAGER"); }
    public static FeedbackManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new FeedbackManager();
            }
            return _instance;
        }
    }

    public void Initialize()
    {
        Vibration.Initialize();
    }
    #endregion

    private void debug(string text)
    {
    }

    public void ToggleFeedback()
    {
        bool current = SaveManager.Instance.HapticFeedback;
        SaveManager.Instance.HapticFeedback = !current;
    }

    public void ImpactLight()
    {
        debug("Impact Light");
        if (!SaveManager.Instance.HapticFeedback)
            return;

        #if UNITY_EDITOR
        #else
            Vibration.Vibrate(125);
        #endif
    }

    public void ImpactMedium()
    {
        debug("Impact Medium");
        if (!SaveManager.Instance.HapticFeedback)
            return;

        #if UNITY_EDITOR
        #else
            Vibration.Vibrate(250);
        #endif
    }

    public void ImpactHeavy()
    {
        debug("Impact Heavy");
        if (!SaveManager.Instance.HapticFeedback)
            return;

        #if UNITY_EDITOR
        #else
            Vibration.Vibrate(500);
        #endif
    }

    public void NotifSuccess()
    {
        debug("Notif Success");
        if (!SaveManager.Instance.HapticFeedback)
            return;

        #if UNITY_EDITOR
        #else
            Vibration.Vibrate(new long[]{ 0, 125, 62, 125, 62, 125}, -1);
        #endif
    }

    public void NotifWarning()
    {
        debug("Notif Warning");
        if (!SaveManager.Instance.HapticFeedback)
            return;

        #if UNITY_EDITOR
        #else
            Vibration.Vibrate(new long[] { 0, 125, 250, 125}, -1);
        #endif
    }

    public void NotifError()
    {
        debug("Notif Error");
        if (!SaveManager.Instance.HapticFeedback)
            return;

        #if UNITY_EDITOR
        #else
            Vibration.Vibrate(1000);
        #endif
    }

    public void SelectionChange()
    {
        debug("Selection Change");
        if (!SaveManager.Instance.HapticFeedback)
            return;

        #if UNITY_EDITOR
        #else
            Vibration.Vibrate(75);
        #endif
    }
}
