/*
 * Fail dialog shown after a lost mission race, offering continue or back by click or by left,
 * right and OK keys. Awake publishes the instance through Static so other code can set
 * ContinueHandler and BackHandler. Init must be called to place the focus on continue. Continue
 * hides the focus marker and the dialog before running its handler. Back runs BackHandler if one
 * is set; otherwise it unmutes music and sounds and loads the menu through the Loading2 scene.
 */
using UnityEngine;
using System;


public class MissionFailUI : BaseUI {
    public GameObject continueBtn;
    public GameObject backBtn;
    float coins;
    float scores;

    /// <summary>
    /// 0 means back and 1 means continue; keyOkHandle dispatches on this value.
    /// </summary>
    int focusIndex = 0;

    public System.Action ContinueHandler;
    public System.Action BackHandler;

    public static MissionFailUI Static = null;
    
    void Awake(){
        Static = this;
        viewId = "MissionFailUI";
    }

    /// <summary>
    /// Handlers are added here and removed in OnDisable, so showing the dialog again does not
    /// subscribe them twice.
    /// </summary>
    void OnEnable () {
        UIEventListener.Get (continueBtn).onClick += OnContinueHandle;
        UIEventListener.Get (backBtn).onClick += OnBackHandle;


    }
 
    void OnDisable () {
        UIEventListener.Get (continueBtn).onClick -= OnContinueHandle;
        UIEventListener.Get (backBtn).onClick -= OnBackHandle;
    }

    void OnContinueHandle(GameObject go){
        FocusMenu.Hide ();
        gameObject.SetActive(false);
        if (ContinueHandler != null) {
            ContinueHandler();
        }
    }
    void OnBackHandle(GameObject go){
        if (BackHandler != null) {
            BackHandler();
        }else{
            SoundManager2.instance.MuteBGM(false);
            SoundManager2.instance.MuteSND(false);
            SceneManager.nextSceneName = EnumScene.Menu.ToString();
            Application.LoadLevel("Loading2");
        }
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
        if (focusIndex == 0) {
            UpdateFocusPosition(backBtn);
        }else{
            UpdateFocusPosition(continueBtn);
        }
    }


    public override void keyLeftHandle ()
    {
        base.keyLeftHandle ();
        // With only two buttons, each press flips between back and continue.
        if (focusIndex == 0) {
            focusIndex = 1;
        }else{
            focusIndex = 0;
        }
        UpdateFocus ();
    }

    public override void keyRightHandle ()
    {
        // Right does exactly what left does, because with two buttons a toggle covers both
        // directions.
        keyLeftHandle ();
    }

    public override void keyEscapeHandle ()
    {
        base.keyEscapeHandle ();

    }
    
    public override void keyOkHandle ()
    {
        base.keyOkHandle ();

        switch (focusIndex) {
        case 0:
            OnBackHandle(null);
            break;
        case 1:
            OnContinueHandle (null);
            break;
        }

    }

}
