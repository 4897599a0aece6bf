/*
 * Defines what every ad provider must supply: a readiness check, load and reload, a name, and a
 * show call that reports SUCCESS, FAILED or CANCELLED through a callback.
 */
using System;

public abstract class AdHandler
{
    public enum Result
    {
        SUCCESS,
        FAILED,
        CANCELLED
    }
    public abstract bool IsReady();

    /// <summary>
    /// Load assets
    /// </summary>
    public abstract void Load();

    /// <summary>
    /// Reload ads
    /// </summary>
    public abstract void Reload();

    /// <summary>
    /// Show ad
    /// </summary>
    public abstract void Show(int type, Action<Result> callback);

    //Hiển thị tên provider
    public abstract string Name();
}
