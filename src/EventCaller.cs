/*
 * Provides parameterless public methods that each forward one call or set one flag on the startup
 * screen manager or the BraveryHUD singleton, so anything holding only this component can reach
 * them.
 */
using UnityEngine;

public class EventCaller : MonoBehaviour
{
    public void GotoPressStart()
    {
        StartupScreenManager.Instance.GotoPressStart();
    }

    public void RoundAnnoucementEnd()
    {
        TSingleton<BraveryHUD>.Instance.RoundAnnounceEnd();
    }

    public void LoserGrayscale(){
        TSingleton<BraveryHUD>.Instance.SetLoserGrayscale();
    }
    
    public void KOAnnoucementEnd(){
        TSingleton<BraveryHUD>.Instance.KOAnnoucementEnd();
    }

    public void WinnerScreenStartupFinished(){
        TSingleton<BraveryHUD>.Instance.finishedWinnerScreenStartup = true;
    }
}
