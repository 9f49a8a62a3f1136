/*
 * Stage picker for mission mode. It shows the player's chosen car, hero and map background, then
 * lets the player cycle through stages 1 to 8 of the current map with buttons or left and right
 * keys. For each stage it shows the goals, the first reward and the pass state. Start runs
 * InitModels, InitData and UpdateMission in that order, because UpdateMission reads the index
 * InitData sets. Starting a stage stores its id as mapId*100+stage and loads the racing scene
 * through Loading2 once the recommend check calls back.
 */
using UnityEngine;
using System.Collections;
using PelreBex.Data.Transfer;
using System.Collections.Generic;
using System.Text;
using PelreBex.Data;
using UnityFrame.Cache;

public class MissionUI : BaseUI {
    public GameObject[] PlayerCars;
    public GameObject[] PlayerHeros;
    public GameObject[] backgrounds;

    /// <summary>
    /// Stage number on screen, from 1 to 8. It stays -1 until InitData sets it from saved progress.
    /// </summary>
    int currentMissionIndex = -1;

    public UISprite startButton;
    public UISprite mapName;
    public GameObject passFlag;
    public UILabel condition;
    public UISprite rewardIcon;
    public UILabel rewardTF;
    public UISprite mapIndex;
    public UISprite missionIndex;
    public UISprite tree;

    public GameObject preBtn;
    public GameObject nextBtn;

    DTORoleInfo RoleInfo;

    void Start()
    {
        System.GC.Collect();
        SoundManager2.instance.PlayBGM(0);
        RoleInfo = DataHolder.GetUserBasicInfo();
        SceneManager.SetCurrentLoadScene(EnumScene.Mission.ToString());
        InitModels();
        InitData();
        UpdateMission();
    }

    void Awake(){
        viewId = "MissionUI";
    }

    void OnDisable()
    {
        UIEventListener.Get(startButton.gameObject).onClick -= OnStartButtonHandle;
        UIEventListener.Get(preBtn).onClick -= OnPreBtnHandle;
        UIEventListener.Get(nextBtn).onClick -= OnNextBtnHandle;
    }

    void OnEnable()
    {
        UIEventListener.Get(startButton.gameObject).onClick += OnStartButtonHandle;
        UIEventListener.Get(preBtn).onClick += OnPreBtnHandle;
        UIEventListener.Get(nextBtn).onClick += OnNextBtnHandle;

    }
   
    /// <summary>
    /// Rebuilds the whole panel for currentMissionIndex. It resets the start button sprite and the
    /// focus first, so the locked-stage branch below can override them.
    /// </summary>
    void UpdateMission(){
        missionIndex.spriteName = currentMissionIndex.ToString();
        missionIndex.MakePixelPerfect ();
        
        startButton.spriteName = "startButton";
        startButton.MakePixelPerfect ();
        
        UpdateFocusPosition(startButton.gameObject);
        
        int mapId = DataHolder.getMissionMapId ();
        int curStage = DataHolder.GetMissionIndex (mapId);
        // Compares against the furthest reached stage on this map. Earlier stages show as passed.
        // Later ones show as locked, with a disabled start button and the focus hidden. The
        // current one shows as not yet completed.
        if (currentMissionIndex < curStage) {
            passFlag.GetComponent<UISprite>().spriteName = "passed2";
            passFlag.GetComponent<UISprite>().MakePixelPerfect();
        }else if (currentMissionIndex > curStage) {
            passFlag.GetComponent<UISprite>().spriteName = "unOpen";
            passFlag.GetComponent<UISprite>().MakePixelPerfect();
            startButton.spriteName = "startButton_disable";
            startButton.MakePixelPerfect ();
            FocusMenu.Hide();
        }else{
            passFlag.GetComponent<UISprite>().spriteName = "unComplete";
            passFlag.GetComponent<UISprite>().MakePixelPerfect();
        }
        
        // Stages 5 to 8 reuse the tree art of stages 1 to 4, so stage 6 on map 2 uses Mission2_2.
        int treeIndex = (currentMissionIndex > 4 ? currentMissionIndex - 4 : currentMissionIndex);
        tree.spriteName = "Mission"+mapId+"_"+treeIndex;
        tree.MakePixelPerfect ();
        
        // Stage ids pack map and stage together, so map 3, stage 5 is 305.
        StaticMissionItem mission = StaticCache.Instance.GetMissionStage (mapId*100+currentMissionIndex);
        List<StaticMissionEvalItem> conditionList = mission.EvalList;
        StringBuilder stringBuilder = new StringBuilder ();
        foreach (var item in conditionList) {
            string memo = item.EvalMemo;
            // Goals whose memo is empty are left out of the condition text.
            if (memo == string.Empty)
                continue;
            stringBuilder.Append (memo + "\n");
        }
        condition.text = "[b]" + stringBuilder.ToString () + "[-]";
        
        // Only the first prize is shown. A prize type other than diamond or coin keeps whatever
        // icon was set before.
        StaticMissionPrizeItem reward = mission.PrizeList[0];
        if (reward.PrizeType == (int)EnumAssetType.Diamond) {
            rewardIcon.spriteName = "diamond";
            rewardIcon.MakePixelPerfect();
        }else if (reward.PrizeType == (int)EnumAssetType.Coin) {
            rewardIcon.spriteName = "money";
            rewardIcon.MakePixelPerfect();
        }
        rewardTF.text = reward.PrizeValue.ToString ();
    }

    void InitData()
    {
        int mapId = DataHolder.getMissionMapId();
        int curStage = DataHolder.GetMissionIndex (mapId);
        
        // A saved stage above 8, or -1 for a map with no recorded stage, starts the picker at 1.
        if (curStage == -1 || curStage > 8) {
            currentMissionIndex = 1;
        }else{
            currentMissionIndex = curStage;
        }
        
        mapName.spriteName = "mapname_" + mapId;
        mapIndex.spriteName = mapId.ToString ();
        mapIndex.MakePixelPerfect ();
    }

    void InitModels()
    {
        // OnCarNo and OnHeroNo are 1-based, so one is subtracted before indexing. Map ids likewise
        // select backgrounds[mapId-1].
        int carIndex = RoleInfo.RoleInfo.OnCarNo - 1;
        int heroIndex = RoleInfo.RoleInfo.OnHeroNo - 1;

        foreach (GameObject go in PlayerHeros) {
            go.SetActive(false);
        }
        PlayerHeros[heroIndex].SetActive(true);

        foreach (GameObject go in PlayerCars) {
            go.SetActive(false);
        }
        PlayerCars[carIndex].SetActive(true);

        int mapId = DataHolder.getMissionMapId ();
        foreach (GameObject go in backgrounds) {
            go.SetActive(false);
        }
        backgrounds[mapId-1].SetActive(true);
    }

    void OnStartButtonHandle(GameObject go = null)
    {
        // Relies on the sprite name UpdateMission gives locked stages. A null argument skips this
        // check.
        if (go && go.GetComponent<UISprite>().spriteName == "startButton_disable") {
            return;
        }
        
        int mapId = DataHolder.getMissionMapId ();
        // The chosen stage id is stored before any scene load starts.
        DataHolder.SetCurrentMissionId (mapId*100+currentMissionIndex);

        // The first callback loads the race through Loading2; the second puts the focus back on
        // the start button.
        Components.Recommend.checkIfHasRecommend(transform.parent, ()=>{
            SceneManager.nextSceneName = EnumScene.Racing.ToString();
            Application.LoadLevel("Loading2");
        },()=>{
            UpdateFocusPosition(startButton.gameObject);
        });
    }

    public override void keyLeftHandle ()
    {
        base.keyLeftHandle ();
        OnPreBtnHandle (null);
    }

    /// <summary>
    /// Stepping back wraps around, so going back from stage 1 shows stage 8.
    /// </summary>
    void OnPreBtnHandle(GameObject go = null){
        currentMissionIndex--;
        if (currentMissionIndex < 1) {
            currentMissionIndex = 8;
        }
        
        UpdateMission();
    }

    /// <summary>
    /// Stepping forward wraps too, so going on from stage 8 shows stage 1.
    /// </summary>
    void OnNextBtnHandle(GameObject go = null){
        currentMissionIndex++;
        if (currentMissionIndex > 8) {
            currentMissionIndex = 1;
        }
        
        UpdateMission();
    }

    public override void keyRightHandle ()
    {
        base.keyRightHandle ();
        OnNextBtnHandle (null);
    }

    public override void keyOkHandle ()
    {
        base.keyOkHandle ();
        // Passing the start button's object makes the OK key honour the locked-stage check as a
        // click would.
        OnStartButtonHandle (startButton.gameObject);
    }

    public override void keyEscapeHandle ()
    {
        base.keyEscapeHandle ();
        // Escape leaves for the menu through the loading scene without touching the stored mission
        // id.
        SceneManager.nextSceneName = EnumScene.Menu.ToString();
        Application.LoadLevel("Loading2");
    }

    IEnumerator EnterMenuScene()
    {
        AsyncOperation async = Application.LoadLevelAsync(EnumScene.Menu.ToString());
        yield return async;
    }

    IEnumerator EnterGameScene()
    {
        yield return Application.LoadLevelAsync(EnumScene.Racing.ToString());
    }
}
