/*
 * Drives the loading screen's startup chain. Start fills in a missing user id from the SDK call
 * and then logs in. A successful login either shows the login panel (when no role exists) or moves
 * straight on. Role info and then role detail are fetched in turn and stored in DataHolder, and
 * the menu scene loads once both succeed. The Loading spinner is shown before each request and
 * hidden at the top of each callback.
 */
using UnityEngine;
using System.Collections;
using UnityFrame.HttpClient.TALLELIO;
using PelreBex.Data.Transfer;
using UnityFrame.AndroidApi;
using UnityFrame.Cache;

public class LoadingUI : BaseUI
{
    public GameObject LoginPanel;
    public GameObject LoadingData;
    void Awake()
    {
        viewId = "LoadingUI";
    }

    // Use this for initialization
    void Start()
    {
        System.GC.Collect();
        SceneManager.SetCurrentLoadScene(EnumScene.Loading.ToString());
        LoadingData.SetActive(true);
        LoginPanel.SetActive(false);
        Components.Loading.Show(transform.parent, "UI");
		//判断是否渠道SDK为空，如果是，取设备id登录
		if ( string.IsNullOrEmpty(DataHolder.Instance().uid) )
		{
            string tip;
			string deviceId = DorviNixApi.GetSDKUserId(out tip);
			DataHolder.Instance().uid = deviceId;
            if (!string.IsNullOrEmpty(tip))
            {
                Components.Alert.Show(gameObject.transform.parent, tip, null);
            }
		}
		RBHttpFacade.Login (this, loginResult, DataHolder.Instance().uid);
    }

    void loginResult(DTORig<DTOLogin> result)
    {
        Components.Loading.Hide();
        if (result.MsgCode == 0)
        {
            Debug.Log("login success...");
            var data = result.Data;
            var roleList = data.RoleList;
            // A null or empty role list counts as no character created.
            if (roleList == null || roleList.Count <= 0)
            {
                DataHolder.Instance().isCreated = false;
            }
            else
            {
                DataHolder.Instance().isCreated = true;
            }

            if (!DataHolder.Instance().isCreated)
            {
                LoadingData.SetActive(false);
                LoginPanel.SetActive(true);
                LoginPanel.GetComponent<LoginUI>().Init();
                // Once LoginUI raises this callback, GetServerData continues the same chain an
                // existing character takes.
                LoginPanel.GetComponent<LoginUI>().LoginSuccssCallBack += GetServerData;
            }
            else
            {
                GetServerData();
            }
        }
        else
        {
			// Login and role info failures alert and then quit when the alert is dismissed.
			Components.Alert.Show(transform.parent, StaticCache.Instance.GetMessageText(result), ()=>{
				QuitGame();
			});
        }
    }

    void GetServerData()
    {
        LoginPanel.SetActive(false);
        LoadingData.SetActive(true);
        Components.Loading.Show(transform.parent, "UI");
        RBHttpFacade.GetRoleInfo(this, GetRoleInfoResult);
        
    }

    void GetRoleInfoResult(DTORig<DTORoleInfo> result)
    {
        Components.Loading.Hide();
        if (result.MsgCode == 0)
        {
            Debug.Log("GetRoleInfoResult Success...");
            var data = result.Data;
            DataHolder.SetUserBasicInfo(data);
            Components.Loading.Show(transform.parent, "UI");
            // Role detail is requested only after basic info is stored, with 0 passed as its
            // argument.
            RBHttpFacade.GetRoleDetail(this, GetRoleDetailResult, 0);
        }
        else
        {
            Components.Alert.Show(gameObject.transform.parent, StaticCache.Instance.GetMessageText(result), ()=>{
				QuitGame();
			});
        }
    }

    void GetRoleDetailResult(DTORig<DTORoleDetail> result)
    {
        Components.Loading.Hide();
        if (result.MsgCode == 0)
        {
            DataHolder.SetUserDetailInfo(result.Data);
            StartCoroutine(StartGame());
        }
        else
        {
            // No callback is given here, so the alert only informs and the game is not quit.
            Components.Alert.Show(gameObject.transform.parent, StaticCache.Instance.GetMessageText(result));
        }
    }

    IEnumerator StartGame()
    {
        AsyncOperation async = Application.LoadLevelAsync(EnumScene.Menu.ToString());
        yield return async;
    }
	
	void QuitGame(){
		Utils.QuitGame ();
	}

    public override void keyEscapeHandle()
    {
        base.keyEscapeHandle();
        // Confirming quits; cancelling re-runs LoginUI.Init if the login panel is showing.
        Components.Confirm.Show(transform.parent, Strings.TXT_QUIT_TIP, QuitGame, ()=>{
            if ( LoginPanel.activeSelf ) {
                LoginPanel.GetComponent<LoginUI>().Init();
            }
        });
    }
}
