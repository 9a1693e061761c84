/*
 * Lets a signed-in user redeem a gift code typed in upper case. Opening requires a logged-in user;
 * otherwise the login popup opens and is told to reopen this popup. OK sends the code to
 * FirebaseMP, shows a loading popup until the result arrives, and closes on success or flashes an
 * error message.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Firebase.Extensions;
using LitJson;

public class PopUpGiftCode : PopUpBase2 {
	public Text txtError;
	public TweenColor twnColor_error;
	public InputField ifCode;

	private static PopUpGiftCode _instance;
	public static PopUpGiftCode instance {
		get	{
			if (_instance == null){
				_instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpGiftCode>()[0];
			}
			return _instance;
		}
	}
	
	public void OnChange(){
		// Upper-casing on each change keeps typed codes in a single case before redemption.
		ifCode.text = ifCode.text.ToUpper();
	}

	public override void Open(Callback_onClose onClose = null, params object[] onClose_params) {
		if (FirebaseMP.myUser == null){
			PopUpLoginFB.formToOpen = this;
			PopUpLoginFB.instance.Open();
			return;
		}

		base.Open(onClose, onClose_params);
		AnalyticManager.SetScreen (ScreenName.GiftCode);
		ifCode.text = string.Empty;
		twnColor_error.enabled = false;
		// The error text starts fully transparent until ShowError plays the color tween.
		twnColor_error.GetComponent<Text>().SetAlpha(0f);
	}
	
	public void OnClickOK(){
		PopUpLoading.instance.gameObject.SetActive(true);
		FirebaseMP.RedeemGiftCode(ifCode.text).ContinueWithOnMainThread(taskRedeem => {
			PopUpLoading.instance.gameObject.SetActive(false);

			// Result codes: 1 means success, and 0, -1 and -2 are handled by ShowError.
			if (taskRedeem.Result == 1){// redeem success
				ifCode.text = string.Empty;
				txtError.text = string.Empty;
				Close();
			}
			else {
				ShowError(taskRedeem.Result);
			}
		});
	}

	public void ShowError(int error){
		// Any code other than 0, -1 or -2 leaves the previous message but still replays the tween.
		switch (error){
			case 0:
				txtError.text = "INVALID CODE";
				break;
			case -1:
				txtError.text = "ALREADY OWNED";
				break;
			case -2:
				txtError.text = "NETWORK ERROR";
				break;
		}
		twnColor_error.PlayFromStart();
	}
}
