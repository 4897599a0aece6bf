/*
 * Provides one shared recording controller whose actions are empty and have no effect. Only
 * AutoRecording holds a value, and nothing here reads it.
 */
using UnityEngine;

public class ReplayManager
{
    #region SINGLETON
    private static ReplayManager _instance;
    public ReplayManager(){ Trace.Log("NEW REPLAY MANAGER"); }
    public static ReplayManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ReplayManager();
            }
            return _instance;
        }
    }
    #endregion

    public void DynamicPress()
    {
    }

    public bool AutoRecording { get; set; }
    

    public void StartRecording()
    {
    }

    public void StopRecording()
    {
    }

    public void Preview()
    {
    }

    public void Discard()
    {
    }
}
