/*
 * Lets the player pick a role name, typed in or randomised, and submits it with RoleInit2. On
 * success it hides the focus menu, marks DataHolder as created and raises LoginSuccssCallBack.
 * Click handlers are attached in OnEnable and removed in OnDisable, so re-enabling the view does
 * not subscribe them twice. Arrow and OK keys move focus between, and press, the confirm and
 * random buttons.
 */
using UnityEngine;

using PelreBex.Data.Transfer;



public class LoginUI : BaseUI
{
	public delegate void LoginCallBack();

	public GameObject confirmBtn;
	public GameObject nameTF;
	public GameObject randomBtn;

	public LoginUI ()
	{

	}


	public event LoginCallBack LoginSuccssCallBack;
	/// <summary>
	/// Removes exactly the handlers OnEnable adds, so each enable/disable cycle leaves one
	/// subscription per button.
	/// </summary>
	void OnDisable(){

		UIEventListener.Get (this.confirmBtn).onClick -= this.SubmitHandle;
		UIEventListener.Get (this.randomBtn).onClick -= this.randomNameHandle;
	}

	void Awake ()
	{
		
		this.viewId = "LoginUI";
	}




	void OnEnable ()
	{
		UIEventListener.Get (this.confirmBtn).onClick += this.SubmitHandle;
		UIEventListener.Get (this.randomBtn).onClick += this.randomNameHandle;

	}

	private void randomNameHandle (GameObject go)
	{
		
			
		this.nameTF.GetComponent<UIInput> ().value = Utils.CreateRandomName (string.Empty);

	}

	private void SubmitHandle (GameObject go)
	{
		
		string roleName = this.nameTF.GetComponent<UIInput> ().value;
		Components.Loading.Show (this.transform.parent, "UI");
		UnityFrame.HttpClient.TALLELIO.RBHttpFacade.RoleInit2 (this, this.RoleInit2Result, roleName, string.Empty);

	}

	private void RoleInitResult (DTORig<DTOLogin> result)
	{
		Components.Loading.Hide ();
		if (result.MsgCode == 0) {
			FocusMenu.Hide ();
			DataHolder.Instance ().isCreated = true;
			if (this.LoginSuccssCallBack != null) {
				this.LoginSuccssCallBack ();
			}
		} else {
			Components.Alert.Show (this.gameObject.transform.parent, UnityFrame.Cache.StaticCache.Instance.GetMessageText (result), delegate {
											this.Init ();
										}, "UI", Components.Alert.TYPE.WARN);
		}


	}

	private void RoleInit2Result (DTORig<Z01_DTOLogin> result)
	{
		Components.Loading.Hide ();
		if (result.MsgCode == 0) {
			FocusMenu.Hide ();
			DataHolder.Instance ().isCreated = true;
			if (this.LoginSuccssCallBack != null) {
				this.LoginSuccssCallBack ();
			}
		} else {
			// When the name is already taken, the field is filled with the server's hint, or with
			// a random name if the hint is empty. A null Data leaves the field unchanged. The
			// alert is shown in every failure case, and closing it calls Init to restore focus.
			if (result.MsgCode == (int)EnumMessageCode.RegisterExistsName) {
				if (result.Data != null) {
					if (string.IsNullOrEmpty (result.Data.HintName)) {
						this.randomNameHandle (null);
					} else {
						this.nameTF.GetComponent<UIInput> ().value = result.Data.HintName;
					}
				}
			}
			Components.Alert.Show (this.gameObject.transform.parent, UnityFrame.Cache.StaticCache.Instance.GetMessageText (result), delegate {
											this.Init ();
										}, "UI", Components.Alert.TYPE.WARN);	
		}

		
	}

	/// <summary>
	/// Puts focus back on the confirm button.
	/// </summary>
	public void Init ()
	{
		this.UpdateFocusPosition(confirmBtn,"UI");
	}

	void Start ()
	{
		
		// Pre-fills the name field with a random name so the field starts with a name.
		this.randomNameHandle (null);
	}



	/// <summary>
	/// With only two buttons, down toggles focus: from confirm it moves to random, and from
	/// anything else to confirm.
	/// </summary>
	public override void keyDownHandle ()
	{
		base.keyDownHandle ();
		if (this.lastButton == this.confirmBtn) {
			this.UpdateFocusPosition (this.randomBtn, "UI");	
		} else {
			this.UpdateFocusPosition (this.confirmBtn, "UI");
		}



	}

	public override void keyUpHandle ()
	{
		
		// Up does the same as down, since with two buttons both directions just toggle.
		this.keyDownHandle ();
	}
	
	public override void keyLeftHandle ()
	{

	}

	public override void keyRightHandle ()
	{


	}

	public override void keyOkHandle ()
	{
		
		base.keyOkHandle ();
		// Activates whichever button has focus. null is passed as the sender because neither
		// handler reads it.
		if (this.lastButton == this.confirmBtn) {
			this.SubmitHandle (null);
		} else if (this.lastButton == this.randomBtn) {
			this.randomNameHandle (null);
		}



	}

}
