/*
 * Shows a map panel by scaling its container with one shared tween. Open scales it from zero to
 * full over 0.3 s unless it is already full. Close expands the GUI and shrinks the container to
 * zero, calling base.Close only when it is not already at zero. The tween's finish callback
 * deactivates the object only when the scale is below one.
 */
using UnityEngine;

public class FormMap : FormBase
{
	public GameObject container;
	public TweenScale twnScale_form;

	protected override void Start()
	{
		base.Start();
	}

	public override void Open()
	{
		base.Open();

		if (container.transform.localScale.x < 1)
		{
			// Disabling first stops any running tween, so the reconfigured one restarts cleanly
			// from its new start value.
			twnScale_form.enabled = false;

			twnScale_form.duration = 0.3f;
			twnScale_form.from = Vector3.zero;
			twnScale_form.to = Vector3.one;
			twnScale_form.ResetToBeginning();
			twnScale_form.PlayForward();
		}
	}

	public override void Close()
	{
		GUIManager.instance.ExpandAll();

		// When the container is already at zero scale, neither the tween nor base.Close runs.
		if (container.transform.localScale.x > 0)
		{
			twnScale_form.enabled = false;

			twnScale_form.duration = 0.3f;
			twnScale_form.from = Vector3.one;
			twnScale_form.to = Vector3.zero;
			twnScale_form.ResetToBeginning();
			twnScale_form.PlayForward();

			base.Close();
		}
	}

	public void OnFinishClosing()
	{
		// The tween also finishes after opening, at scale 1, and in that case the object stays
		// active.
		if (container.transform.localScale.x < 1)
			gameObject.SetActive(false);
	}
}
