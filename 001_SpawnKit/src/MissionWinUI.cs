/*
 * Win dialog for a finished mission race. Each time it is shown, it animates a counter from 0 up
 * to the prize earned. It uses the diamond amount and icon when PlayerCache holds a diamond prize,
 * and the coin amount and icon otherwise. Awake publishes the instance through Static. Init places
 * the focus on the single continue button, which hides the focus marker and the dialog and then
 * runs ContinueHandler.
 */
using UnityEngine;
using System;

public class MissionWinUI : BaseUI {
    public GameObject continueBtn;
    float coins;
    float scores;
    
    int focusIndex = 0;
    
    public System.Action ContinueHandler;

    public UISprite coinIcon;
    public UILabel coinTF;
    
    public static MissionWinUI Static = null;
    
    void Awake(){
        Static = this;
        viewId = "MissionWinUI";
    }
    
    void OnEnable () {
        UIEventListener.Get (continueBtn).onClick += OnContinueHandle;

        // Reset to 0 so a dialog shown again does not flash the previous total before the tween's
        // first update.
        coinTF.text = "0";
        int targetValue = PlayerCache.instance.coinPrize;
        // A positive diamond prize takes precedence over any coin prize for both the amount and
        // the icon.
        if (PlayerCache.instance.diamondPrize > 0) {
            targetValue = PlayerCache.instance.diamondPrize;
        }
        // iTween moves a value from 0 to the target over one second and calls changeCoinText by
        // name on each step, so that method name must stay as written.
        iTween.ValueTo (gameObject, iTween.Hash ("from", 0,"to", targetValue, "time", 1,"easetype", iTween.EaseType.easeInOutCubic,"onupdate","changeCoinText"));
        
        int stageId = DataHolder.getCurrentMissionId ();
        var stage = UnityFrame.Cache.StaticCache.Instance.GetMissionStage (stageId);
        var bonus = stage.PrizeList [0];
        if (PlayerCache.instance.diamondPrize > 0) {
            coinIcon.spriteName = "diamondIcon";
            coinIcon.MakePixelPerfect();
        }else{
            coinIcon.spriteName = "money";
            coinIcon.MakePixelPerfect();
        }
    }
    
    void OnDisable () {
        // Removes the handler added in OnEnable, keeping one subscription per show.
        UIEventListener.Get (continueBtn).onClick -= OnContinueHandle;
    }
    
    void OnContinueHandle(GameObject go){
        FocusMenu.Hide ();
        gameObject.SetActive(false);
        if (ContinueHandler != null) {
            ContinueHandler();
        }
    }
    void OnBackHandle(GameObject go){


            SoundManager2.instance.MuteBGM(false);
            SoundManager2.instance.MuteSND(false);
            SceneManager.nextSceneName = EnumScene.Mission.ToString();
            Application.LoadLevel("Loading2");

     
    }

    void changeCoinText(float newValue){
        // Rounds the tween's float value, so 41.6 shows as 42.
        coinTF.text = string.Empty + Mathf.RoundToInt(newValue);
    }

    void changeScoreText(float newValue){
    }
    
    void Start () {
        
    }
    
    public void Init(){
        focusIndex = 1;
        UpdateFocus ();
    }
    
    void UpdateFocus(bool playSound = true){
        // Continue is the only button, so the focus always lands on it whatever focusIndex holds.
        UpdateFocusPosition(continueBtn);

    }
    
    
    public override void keyLeftHandle ()
    {
        base.keyLeftHandle ();
        if (focusIndex == 0) {
            focusIndex = 1;
        }else{
            focusIndex = 0;
        }
        UpdateFocus ();
    }
    
    public override void keyRightHandle ()
    {
        keyLeftHandle ();
    }
    
    public override void keyEscapeHandle ()
    {
        base.keyEscapeHandle ();
        
    }
    
    public override void keyOkHandle ()
    {
        base.keyOkHandle ();
        
        // Both focus values lead to continue.
        switch (focusIndex) {
        case 0:
        case 1:
            OnContinueHandle (null);
            break;
        }
        
    }
    
}
