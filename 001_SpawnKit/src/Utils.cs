/*
 * Small helpers the screens share: the OK and cancel keys (the same keys PlayerInput reads), quitting,
 * random role names from the NameLibrary, paging, the HP buff rule, parenting UI prefabs and showing
 * the server's message for a failed shop request.
 */
using System.Collections.Generic;
using UnityEngine;
using PelreBex.Data.Transfer;
using UnityFrame.Cache;
using UnityFrame.Utils;

public class Utils
{
	// 与PlayerInput.KeyOK相同
	public static bool isOkKey()
	{
		return Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown((KeyCode)10);
	}

	// 与PlayerInput.KeyCancel相同
	public static bool isCancelKey()
	{
		return Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1);
	}

	public static void QuitGame()
	{
		UnityFrame.AndroidApi.DorviNixApi.Logout(1);	// 1 退出app
		Application.Quit();
	}

	/// <summary>
	/// 随机角色名: prefix + 姓 + 名 (NameLibrary)
	/// </summary>
	public static string CreateRandomName(string prefix)
	{
		DTOStaticRoleName names = StaticCache.Instance.RoleNames;
		return prefix + RandomUtil.PickOne(names.FirstNameList) + RandomUtil.PickOne(names.LastNameList);
	}

	/// <summary>
	/// 取第page页(从1开始)的数据
	/// </summary>
	public static List<T> getDataByPage<T>(int page, List<T> list, int pageSize)
	{
		int start = (page - 1) * pageSize;
		return list.GetRange(start, Mathf.Min(pageSize, list.Count - start));
	}

	/// <summary>
	/// 车辆血量对属性的加成百分比, the rule of PlayerController.GetHPBuffPer
	/// (its startLoadingPercent is 40).
	/// </summary>
	public static int GetHPBuffPer(int nowHp)
	{
		if (nowHp <= 40)
			return 50;

		if (nowHp <= 70)
			return nowHp + 10;

		return 100;
	}

	public static void AddChildToTarget(Transform target, Transform child)
	{
		child.parent = target;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
		child.localScale = Vector3.one;
	}

	/// <summary>
	/// 请求失败时提示服务器的消息, 返回true; 成功返回false
	/// </summary>
	public static bool ShowShopError(DTORig dto, Transform root, System.Action okHandler)
	{
		if (dto.MsgCode == 0)
		{
			return false;
		}
		Components.Alert.Show(root, StaticCache.Instance.GetMessageText(dto), okHandler, "UI", Components.Alert.TYPE.WARN);
		return true;
	}
}
