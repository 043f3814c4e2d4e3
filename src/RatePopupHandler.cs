/*
 * Popup asking the player to rate the app. Opening it stamps Option.ShowRatePopupDate with the
 * current time. ResultPopupHandler.ShowRatePopup reads that stamp and waits at least one whole day
 * before showing the popup again. Rate opens the store page and records that a review was written
 * for the current bundle version.
 */
using UnityEngine;
using System;

public class RatePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;

    public void DoDataExchange() { }

//////////////////////////////////////////////////////////////////////////
// IPopup implements...
    public void OnEnterPopup(object param) 
    {
        Sound.Play("14-popup");

        Option.ShowRatePopupDate = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
    }

    public void OnLeavePopup() 
    {
        Sound.Play("14-popup");
    }

    void OnEscape() 
    {
        Sound.Play("01-menu");
        Scene.ClosePopup();
    }

//////////////////////////////////////////////////////////////////////////
// Callbacks

    void OnClickClose(tk2dUIItem item)
    {
        Sound.Play("01-menu");
        Scene.ClosePopup();
    }

    void OnClickRate(tk2dUIItem item)
    {
        Sound.Play("01-menu");
        PriveLio.Store.UncleBill.OpenStore( null, true );
        // ShowRatePopup reads these two values to stop offering the popup: on the Google store
        // type only while RateVersion still matches the bundle version, and on GoogleStore for
        // good.
        Option.IsWriteReview = true;
        Option.RateVersion = PriveLio.NativeInterface.GetBundleVersion();
        
        Scene.ClosePopup();
    }
}
