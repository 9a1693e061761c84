/*
 * Base behaviour for full-screen forms and popups. Opening and closing switch raycast blocking and
 * then either fade a CanvasGroup through a TweenAlpha built on first use, or set its alpha at once
 * and deactivate it when closing. Navigation goes through GUIManager2's static formCurrent and
 * formLast: the current form closes, is recorded as last, and the next form opens with a tab
 * index. Open stores an optional close callback that Close invokes once and then clears.
 * ProcessKey turns Escape into closing a popup, a quit prompt on the main menu, a toast on
 * FormCubeSpin, or a back navigation elsewhere.
 */
using UnityEngine;
using EvneLin;

public class FormBase2 : BaseGameObject 
{
	private TweenAlpha _twnAlpha_form;
	public TweenAlpha twnAlpha_form
	{
		get
		{
			if(_twnAlpha_form == null)
			{
				// Set up once on first access: it fades from 0 to 1 over 0.3 seconds, reports to
				// OnFinished_twnAlpha_form, and stays disabled until PlayForward or PlayReverse
				// starts it.
				_twnAlpha_form = gameObject.GetOrAddComponent<TweenAlpha>();
				_twnAlpha_form.from = 0f;
				_twnAlpha_form.to = 1f;
				_twnAlpha_form.duration = 0.3f;
				_twnAlpha_form.animationCurve.EaseIn();
				_twnAlpha_form.SetOnFinished(new EventDelegate.Callback(OnFinished_twnAlpha_form));
				_twnAlpha_form.enabled = false;
			}
			return _twnAlpha_form;
		}
		set
		{
			_twnAlpha_form = value;
		}
	}
	
	protected virtual void OnFinished_twnAlpha_form()
	{
		// The finish callback runs after either direction, so only a reverse play that ends at
		// alpha 0 deactivates the object; a finished opening fade leaves it active.
		if(cg_form.alpha <= 0)
		{
			gameObject.SetActive(false);
		}
	}
	
	private CanvasGroup _cg_form;
	public CanvasGroup cg_form
	{
		get
		{
			if(_cg_form == null)
			{
				_cg_form = gameObject.GetOrAddComponent<CanvasGroup>();
			}
			return _cg_form;
		}
		set
		{
			_cg_form = value;
		}
	}
	
	private void PlayAnimTransit(bool opening)
	{
		// Raycasts are blocked only while open, so a form that is fading out no longer catches
		// input during its tween.
		cg_form.blocksRaycasts = opening;
		
		if(useTransitEffect)
		{
			if(opening)
			{
				twnAlpha_form.PlayForward();
			}
			else
			{
				twnAlpha_form.PlayReverse();
			}
		}
		else
		{
			if(!opening)
			{
				cg_form.alpha = 0f;
				gameObject.SetActive(false);
			}
			else
			{
				cg_form.alpha = 1f;
			}
		}
	}
	
	//Use effect when making Transit
	public bool useTransitEffect = true;
	
	//Set OFF when this form opens in empty room
	public bool requiresTopOnOpen = true;
	
	public virtual void ChangeForm(FormBase2 formNext, int tabOpening = 0)
	{
		TopBar.instance.lockObj.SetActive(false);
		
		if(formNext.gameObject != null)
		{
			TopBar.backFormSpec = null;
			TopBar.backTab = 0;
			
			if(GUIManager2.formCurrent.gameObject == FromMainMenu.instance.gameObject)
			{
				GUIManager2.instance.buttonBackHome.SetActive(true);
				GUIManager2.instance.buttonUserInfo.SetActive(false);
			}
			else if(formNext.gameObject == FromMainMenu.instance.gameObject)
			{
				GUIManager2.instance.buttonBackHome.SetActive(false);
				GUIManager2.instance.buttonUserInfo.SetActive(true);
			}
			
			GUIManager2.instance.ClearPopUpStack();
			
			// The outgoing form closes before formCurrent is replaced, and tabOpen is set before
			// Open so the next form can read the requested tab while opening.
			GUIManager2.formCurrent.Close();
			GUIManager2.formLast = GUIManager2.formCurrent;
			GUIManager2.formCurrent = formNext;
			formNext.tabOpen = tabOpening;
			formNext.Open();
		}
	}
	
	public virtual void BackForm()
	{		
		TopBar.instance.lockObj.SetActive(false);
		
		GUIManager2.instance.ClearPopUpStack();
		
		if(GUIManager2.formCurrent.backForm != null)
		{
			ChangeForm(GUIManager2.formCurrent.backForm, 0);
			TutorialManagerGUI.OnFinishAction(TutorialActionGUI.GoBack);
		}
	}
	
	public virtual void HomeForm()
	{
		TopBar.instance.lockObj.SetActive(false);
		
		GUIManager2.instance.ClearPopUpStack();
		
		ChangeForm(FromMainMenu.instance, 0);
		GUIManager2.instance.buttonBackHome.SetActive(false);
		GUIManager2.instance.buttonUserInfo.SetActive(true);
		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.GoHome);
	}
	
	public FormBase2 backForm;
	public int tabOpen;
	public GameObject[] tabObject;
	
	public virtual void changeTab(int index)
	{
		GUIManager2.instance.ClearPopUpStack();
		
		// This acts on formCurrent rather than on this form, and only indexes below its tab count
		// are accepted; tabOpen stores index plus one, so tab 0 is recorded as 1.
		if(GUIManager2.formCurrent.tabObject.Length > 0 && GUIManager2.formCurrent.tabObject.Length > index)
		{
			for(int i = 0; i < GUIManager2.formCurrent.tabObject.Length; i++)
				GUIManager2.formCurrent.tabObject[i].SetActive(i == index);
			GUIManager2.formCurrent.tabOpen = index + 1;
		}
	}	
	
	public bool isOpened;
	
	//Escape key
	public bool escapeKeyBack = true;

	public delegate void Callback_onClose(params object[] parameters);
	public Callback_onClose callback_onClose;
	public object[] callback_onClose_params;
	
	private void OnAnswerQuit(bool yes)
	{
		if(yes)
		{
			Application.Quit();
		}
	}
	
	public override bool ProcessKey(KeyCode key)
	{
		if(enabled)
		{
			if(key == KeyCode.Escape && escapeKeyBack)
			{
				AudioManager.instance.OnButtonClick();
				if(this is PopUpBase2)
				{
					if(this is PopUpQuestionLand)
					{
						PopUpQuestionLand.instance.CancelPlanet();
					}
					else
					{
						this.Close();
					}
					return true;
				}
				else
				{
					if(this is FromMainMenu)
					{
						PopUpYesNo.instance.Show("QUIT GAME", "Are you sure you want to quit?", 0, OnAnswerQuit);
					}
					else if(this is FormCubeSpin)
					{
						ConfigManager.ShowToast("Cannot go back.");
					}
					else
					{
						TopBar.instance.BackForm();
					}
					return true;
				}
			}
		}
		return base.ProcessKey(key);
	}
	
	public virtual void Open(Callback_onClose onClose = null, params object[] onClose_params)
	{	
		isOpened = true;
		gameObject.SetActive(true);
		
		// Each Open replaces any callback left by an earlier Open that was not followed by Close.
		callback_onClose = onClose;
		callback_onClose_params = onClose_params;

		PlayAnimTransit(true);
	}
	
	public virtual void Close()
	{		
		isOpened = false;

		// The callback runs before the fields are cleared and before the closing animation starts,
		// so it still sees this form in its open visual state.
		if(callback_onClose != null)
		{				
			callback_onClose(callback_onClose_params);				
		}

		callback_onClose = null;
		callback_onClose_params = null;
		
		PlayAnimTransit(false);
	}
	
	public virtual void OnFocused()
	{
	}
	
	public virtual void OnUnfocused()
	{
	}
}
