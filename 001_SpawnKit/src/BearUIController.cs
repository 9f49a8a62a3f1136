/*
 * Drives the main menu scene. Start shows only the menu panel, loads the name, face icon and
 * chosen car and hero models, and hooks the repair widget's callback. It then opens the map when
 * returning from the Mission scene, or the mall when a shop request flag is set. The Show*Panel
 * methods switch which panels are active and call the shown panel's Init. OK on the repair button
 * starts the repair flow, and BuyRepairResult runs when that flow ends to restore focus on the
 * visible panel. Other screens reach this object through the static instance.
 */
using UnityEngine;
using System;

using PelreBex.Data.Transfer;
using UnityFrame.HttpClient.TALLELIO;

public class BearUIController : MonoBehaviour
{
    public UITexture faceIcon;

    public UILabel nameTF;

    public GameObject MenuPanel;
    public GameObject StartPanel;
    public GameObject CreatePanel;
    public GameObject UpgradeRolePanel;
    public GameObject MallPanel;
    public GameObject MapPanel;

    public GameObject RepairPrefab;//修理・回復の画面
    public GameObject RepairButton;

    private CarRepairProgress repairProgress;

    public GameObject[] PlayerCars;
    public GameObject[] PlayerHeros;
    private GameObject PlayerCar;
    private GameObject PlayerHero;

    private DTORoleInfo RoleInfo;
    /// <summary>
    /// Set in Awake; BaseUI reads it in the Menu scene to check for repair-button focus.
    /// </summary>
    public static BearUIController instance;

    /// <summary>
    /// True while a repair dialog is open; it stops Update from starting a second one until
    /// BuyRepairResult clears it.
    /// </summary>
    public bool isShowRepairView = false;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        GC.Collect();
        SoundManager2.instance.PlayBGM(0, true);
        RoleInfo = DataHolder.GetUserBasicInfo();

        StartPanel.SetActive(false);
        CreatePanel.SetActive(false);
        MallPanel.SetActive(false);
        MenuPanel.SetActive(true);
        MapPanel.SetActive(false);

        MenuPanel.GetComponent<MenuUI>().Init();

        repairProgress = RepairPrefab.GetComponent<CarRepairProgress>();

        // CarRepairProgress raises this callback on every way its flow ends (cancel, alert OK,
        // error or success), not only after a purchase.
        repairProgress.buyCallBack += BuyRepairResult;

        InitInfos();
        InitModels();

        if (SceneManager.GetLastLoadScene() == EnumScene.Mission.ToString())
        {
            ShowMapPanel();
        }

        // The flag is cleared before the mall opens, so the next menu load does not jump to the
        // shop again.
        if (DataHolder.Instance().gotoShop)
        {
            DataHolder.Instance().gotoShop = false;
            ShowMallPanel();
        }

        SceneManager.SetCurrentLoadScene(EnumScene.Menu.ToString());
    }

    void InitInfos()
    {
        nameTF.text = DataHolder.GetUserBasicInfo().RoleInfo.rname;
        int heroId = DataHolder.GetUserBasicInfo().RoleInfo.OnHeroNo;
        // Face textures are found by hero number; for example, OnHeroNo 3 loads "Icons/Faces/r3"
        // from Resources.
        faceIcon.mainTexture = Resources.Load("Icons/Faces/r" + heroId) as Texture;
        faceIcon.MakePixelPerfect();
        
    }

    public bool HasTopFocus()
    {
        return FocusMenu.GetFocusTarget() == RepairButton;
    }

    public void SetTopFocus()
    {
        FocusMenu.Show(this.transform.parent, RepairButton, "UI");
    }



    public void ShowMapPanel()
    {
        MenuPanel.SetActive(false);
        MapPanel.SetActive(true);

        MapPanel.GetComponent<MapUI>().Init();
    }

    public void ShowStartPanel()
    {
        StartPanel.SetActive(true);
        MenuPanel.SetActive(false);
        StartPanel.GetComponent<StartUI>().Init();
    }

    public void ShowCreateRolePanel()
    {
        UpgradeRolePanel.SetActive(false);
        CreatePanel.SetActive(true);
        MenuPanel.SetActive(false);
        PlayerCar.SetActive(false);
        PlayerHero.SetActive(false);
        CreatePanel.GetComponent<CreateRoleUI>().Init();
    }

    public void ShowMallPanel()
    {
        Components.Recommend.Close();
        MapPanel.SetActive(false);
        MenuPanel.SetActive(false);
        StartPanel.SetActive(false);
        CreatePanel.SetActive(false);
        UpgradeRolePanel.SetActive(false);
        PlayerCar.SetActive(false);
        PlayerHero.SetActive(false);
        MallPanel.SetActive(true);
        MallPanel.GetComponent<MallUI>().Init();
    }

    public void ShowMenuPanel()
    {
        InitInfos();
        InitModels();
        MapPanel.SetActive(false);
        UpgradeRolePanel.SetActive(false);

        StartPanel.SetActive(false);
        MallPanel.SetActive(false);
        CreatePanel.SetActive(false);
        UpgradeRolePanel.SetActive(false);
        MenuPanel.SetActive(true);
        PlayerCar.SetActive(true);
        PlayerHero.SetActive(true);
        MenuPanel.GetComponent<MenuUI>().Init();
    }

    public void ShowUpgradeRolePanel()
    {
        CreatePanel.SetActive(false);
        UpgradeRolePanel.SetActive(true);
        MenuPanel.SetActive(false);
        UpgradeRolePanel.GetComponent<UpgradeRoleUI>().Init();
    }

    /// <summary>
    /// Only the first active panel, checked in this order, gets its focus rebuilt, since the repair
    /// dialog had taken focus away from it.
    /// </summary>
    void BuyRepairResult()
    {
        isShowRepairView = false;
        if (MenuPanel.activeSelf)
        {
            MenuPanel.GetComponent<MenuUI>().Init();
        }
        else if (StartPanel.activeSelf)
        {
            StartPanel.GetComponent<StartUI>().InitFocusMenu();
        }
        else if (UpgradeRolePanel.activeSelf)
        {
            UpgradeRolePanel.GetComponent<UpgradeRoleUI>().UpdateFocusMenu();
        }
        else if (CreatePanel.activeSelf)
        {
            CreatePanel.GetComponent<CreateRoleUI>().UpdateFocusMenu();
        }
        else if (MallPanel.activeSelf)
        {
            MallPanel.GetComponent<MallUI>().Init();
        }
    }

    private void InitModels()
    {

        // Car and hero numbers are 1-based, so OnCarNo 2 selects PlayerCars[1]. Values below 1 or
        // above the array length make the indexing throw. Uses the RoleInfo read in Start.
        int carnum = RoleInfo.RoleInfo.OnCarNo - 1;
        int heronum = RoleInfo.RoleInfo.OnHeroNo - 1 ;

        // All models are hidden first, so exactly one hero and one car remain visible.
        foreach (GameObject go in PlayerHeros)
        {
            go.SetActive(false);
        }
        PlayerHero = PlayerHeros[heronum];
        PlayerHero.SetActive(true);
        foreach (GameObject go in PlayerCars)
        {
            go.SetActive(false);
        }
        PlayerCar = PlayerCars[carnum];
        PlayerCar.SetActive(true);
       
    }


    #region function

	void Update () {
        if (Utils.isOkKey())
        {
            if (isShowRepairView)
            {
                return;
            }
            // Acts only when the repair button holds focus, which matches the OK press that BaseUI
            // skips in the Menu scene.
            if(HasTopFocus())
            {
                repairProgress.Repair(null);
                isShowRepairView = true;
            }
        }
    }
    #endregion
}
