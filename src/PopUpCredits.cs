/*
 * Shows the credits popup with the app version in its text field, and closing it also closes the
 * settings popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Random = UnityEngine.Random;
using LitJson;

public class PopUpCredits : PopUpBase2 {
	public Text txtVersion;

	private static PopUpCredits _instance;
	public static PopUpCredits instance {
		get	{
			if (_instance == null){
				// The singleton is resolved lazily from the first scene object the helper finds,
				// so the first access fails if no such object exists.
				_instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpCredits>()[0];
			}
			return _instance;
		}
	}

	public override void Close ()
	{
		base.Close ();
		PopUpSetting.instance.Close ();
	}

	protected override void Awake() {
		base.Awake();
		txtVersion.text = "Version " + Application.version;
	}
}
