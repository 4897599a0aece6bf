/*
 * Picks a rewarded video provider and shows it. The handler list is built and loaded once, and
 * each request takes the first handler that reports ready. A coroutine then shows that handler
 * after three end-of-frame waits. The handler's Result is turned into a bool for the caller, and
 * only a SUCCESS logs analytics, by the placement type passed in. ShowVideoAd needs the list from
 * Start or IsVideoReady to exist first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AppAds : MonoBehaviour
{   
    void Start()
    {
        initVideoAds();
    }

    void initVideoAds(){

        // The null check makes this run once, so Start and IsVideoReady can both call it without
        // loading the handlers twice.
        if (_videoAdHandlers == null)
        {
            _videoAdHandlers = new List<AdHandler>();

            // Fuse remote Video Ads ở index 0
            _videoAdHandlers.Add(AdHandlerFuse.Instance);

            // UnityAds Video Sponsor ads ở index 1
            _videoAdHandlers.Add(AdHandlerUnityAds.Instance);

            foreach (var handler in _videoAdHandlers)
            {
                handler.Load();
            }

        }
    }

    /// <summary>
    /// Hiển thị Video Ads
    /// </summary>
    /// <param name="callback"></param>
    public void ShowVideoAd(Action<bool> callback, int type)
    {
        // With no callback, nothing is checked, reloaded or shown.
        if (callback == null)
        {
            return;
        }

        //Kiểm tra video nào sẵn sàng 
        AdHandler chosenHandler = null;
        // List order is priority. For example, if AdHandlerFuse is not ready and AdHandlerUnityAds
        // is, the first is reloaded and the second is shown; handlers after the chosen one are not
        // checked.
        foreach (var handler in _videoAdHandlers){
            if (handler.IsReady()){
                Trace.Log("[AdHandler] " + handler.Name() + " is ready!");
                chosenHandler = handler;
                break;
            }
            else
            {
                Trace.Log("[AdHandler] " + handler.Name() + " is not ready!");
                handler.Reload();
            }
        }

        // This runs even when no handler was chosen, so the no-provider false is also delivered
        // from the coroutine, never before ShowVideoAd returns.
        StartCoroutine(showVideoOnNextFrames(chosenHandler, callback, type));
    }

    IEnumerator showVideoOnNextFrames(AdHandler chosenHandler, Action<bool> callback, int type)
    {//https://answers.unity.com/questions/1196626/app-quit-when-trying-to-play-rewarded-video-from-u.html
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        if (chosenHandler != null){
            AudioManager.Instance.PauseBackground(true);
            chosenHandler.Show(type, (AdHandler.Result result) => 
            {
                Trace.Log("[AdHandler] Result " + result.ToString());

                // CANCELLED and FAILED both give false; callback(true) runs before the analytics
                // log.
                if (result == AdHandler.Result.SUCCESS){
                    AudioManager.Instance.PauseBackground(false);
                    callback(true);

                    // Types 1, 2 and 3 log as continue, boost and button views with the provider's
                    // name; any other type logs nothing.
                    if (type == 1)
                    {
                        AnalyticsService.Manager.LogContinueAds(chosenHandler.Name());
                    }
                    else if(type == 2)
                    {
                        AnalyticsService.Manager.LogBoostAds(chosenHandler.Name());
                    }
                    else if (type == 3)
                    {
                        AnalyticsService.Manager.LogButtonAds(chosenHandler.Name());
                    }
                }
                else
                {
                    AudioManager.Instance.PauseBackground(false);
                    callback(false);
                }
                
            });
        }
        else
        {
            callback(false);
            Trace.Log("[AdHandler] No Rewarded Videos to Show");
        }

    }

    /// <summary>
    /// Kiểm tra ads sẵn sàng
    /// </summary>
    /// <returns></returns>
    public bool IsVideoReady(){
        initVideoAds();
        bool result = false;
        //Kiểm tra video nào sẵn sàng 
        Trace.Log("[AdHandler] Are Videos Ready?");
        foreach (var handler in _videoAdHandlers){
            // Stops at the first ready handler and, unlike ShowVideoAd, reloads none; an empty
            // list gives false.
            result = result || handler.IsReady();
            Trace.Log("[AdHandler] " + handler.Name() + " IsReady? " + handler.IsReady());
            if (result)
            {
                break; //nếu 1 video ready thì ko cần check nữa
            }
        }
        return result;
    }

    List<AdHandler> _videoAdHandlers = null;
    bool _didShow = false;
}
