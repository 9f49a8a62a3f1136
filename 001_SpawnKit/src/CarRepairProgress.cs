/*
 * Shows the current car's HP on a progress bar and runs the paid repair flow. Repair asks the
 * server for a price, and GetCarPriceResult shows either a confirm dialog with the cost or an
 * alert. On confirm, RepairConfirm sends the repair request, and RepairResult updates assets and
 * fills the bar. buyCallBack is raised when a dialog closes or a repair succeeds. A timer,
 * advanced from Update, recomputes HP from server time on each tick.
 */
using UnityEngine;

using PelreBex.Data.Transfer;
using UnityFrame.HttpClient.TALLELIO;
using UnityFrame.Cache;

public class CarRepairProgress : MonoBehaviour {
    public delegate void BuySuccessCallBack();
    public event BuySuccessCallBack buyCallBack;

    public GameObject repairButton;
    public UISlider progressBar;
    
    private Timer _timer;

    private int LeftSeconds = 0;
    private float _LastDeltaTime;

    private DTOCarItem carInfo;

    /// <summary>
    /// Removing the handler here and adding it in OnEnable keeps one click subscription while the
    /// object is enabled.
    /// </summary>
    void OnDisable() {
        UIEventListener.Get(repairButton).onClick -= Repair;
    }

    void OnEnable() {
        UIEventListener.Get(repairButton).onClick += Repair;
    }

    public void Repair(GameObject go = null)
    {
        System.Guid carId = DataHolder.GetUserCurrentCar().CarId;
        Components.Loading.Show(transform.parent, "UI");
        RBHttpFacade.GetCarHPPrice(this, GetCarPriceResult, carId);
    }

    void GetCarPriceResult(DTORig<DTOAssetList> result)
    {
        Components.Loading.Hide();
        int msgCode = result.MsgCode;
        if (0 == msgCode)
        {
            System.Collections.Generic.List<DTOAssetItem> assetList = result.Data.AssetList;
            // With a success code but no asset entry, no dialog appears and buyCallBack is not
            // raised.
            if (null != assetList && assetList.Count > 0)
            {
                DTOAssetItem asset = assetList[0];
                // A price of 0 or less means the car needs no repair, so an alert is shown instead
                // of a confirm dialog.
                if (asset.Value > 0)
                {
                    string assetName = Strings.getCostNameByType(asset.AssetType);
                    Components.Confirm.Show(transform.parent, string.Format(Strings.TXT_REPAIR_TIP, asset.Value, assetName),
                        RepairConfirm,
                        () => { if (buyCallBack != null) buyCallBack(); }
                        , true, "UI", string.Empty, string.Empty, true);
                }
                else
                {
                    Components.Alert.Show(gameObject.transform.parent, Strings.TXT_NONEED_REPAIR,
                        () => { if (buyCallBack != null) buyCallBack(); }, 
                        "UI", Components.Alert.TYPE.WARN);
                }
            }
        }
        else
        {
            Components.Alert.Show(gameObject.transform.parent, UnityFrame.Cache.StaticCache.Instance.GetMessageText(result), () => { if (buyCallBack != null) buyCallBack(); }, "UI", Components.Alert.TYPE.WARN);
        }
    }

    void RepairConfirm()
    {
        System.Guid carId = DataHolder.GetUserCurrentCar().CarId;
        Components.Loading.Show(transform.parent, "UI");
        RBHttpFacade.FixCarHP(this, RepairResult, carId);
    }

    void RepairResult(DTORig<DTORoleDetail> result)
    {
        Components.Loading.Hide();

        // When ShowShopError reports an error it has already shown it, with buyCallBack as the
        // close action, so this method only returns.
        if (Utils.ShowShopError(result, transform.parent,
            () => { if (buyCallBack != null) buyCallBack(); }))
        {
            return;
        }

        System.Collections.Generic.List<DTOAssetItem> assetList = result.Data.AssetList;
        DataHolder.UpdateAsset(assetList);
        // The cached car is set to full HP so the bar shows it at once; UpdateHp then recomputes
        // the value from server time.
        carInfo.HP = 100;
        UpdateHp();

        if (buyCallBack != null) buyCallBack();
    }

	void Start () {
        progressBar.value = 1f;

        _timer = new Timer(1f, true);
        _timer.tick += RepairTimerHandle;

        carInfo = DataHolder.GetUserCurrentCar();
        if(null != carInfo)
        {
            // Remaining cooldown in seconds, measured against server time. The timer is started
            // only when a current car exists.
            LeftSeconds = carInfo.HPCDSeconds(DataHolder.GetServerTime(), 1);
            
            UpdateHp();
            UpdateCountDown();

            _timer.Start();
        }
	}

    void UpdateHp()
    {
        int hp = carInfo.RealHP4Unity(DataHolder.GetServerTime(), 1);
        // The bar value is HP over 100; for example, 75 HP gives 0.75.
        progressBar.value = hp / 100f;
    }

    void UpdateCountDown()
    {
        int hour = LeftSeconds / 3600;
        int min = LeftSeconds / 60;
        int sec = LeftSeconds % 60;
    }

    void RepairTimerHandle()
    {
        LeftSeconds--;
        UpdateHp();
        UpdateCountDown();
    }

    void Update()
    {
        if (null != _timer)
        {
            _timer.Update(Time.deltaTime);
        }
    }
}
