// Stand-in for the Android ad service: there is no ad to show here, so a reward video answers at
// once with its failure callback and nothing else.
public delegate void AdCallBack();

public class AndroidAdController
{
    public static AndroidAdController instance = new AndroidAdController();

    public void InitGuanggao()
    {
    }

    public void ShowRewardVideoAd(AdCallBack onReward, AdCallBack onClose, AdCallBack onFail)
    {
        onFail();
    }
}
