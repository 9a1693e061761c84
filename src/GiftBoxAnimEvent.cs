/*
 * Gift box that charges, flings its lid off with 2D physics, flashes a flare at the box and then
 * shows the gift popup for packId. StartCharging disables input and the box button, and QueuePopUp
 * re-enables input 0.9 seconds after the lid opens. Idle puts the lid back at rest for the next
 * use.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GiftBoxAnimEvent : MonoBehaviour
{
	public int packId = -1;
    public ParticleSystem effectOpen;
    public Animator anim;
    public Image imgTop;
    public Rigidbody2D rigTop;

    public void OnOpenTop()
    {
        AudioManager.instance.Play(GUIManager.instance.formGift.acGiftOpenFinish);
        // add push force
        int dir = Random.value > 0.5f ? 1 : -1;
        rigTop.gravityScale = 150f;
        rigTop.AddForce(new Vector2(Random.Range(0.1f, 0.3f) * dir,  1f) * Random.Range(500, 650), ForceMode2D.Impulse);
        rigTop.AddTorque(Random.Range(-30, -90)  * dir);
        imgTop.CrossFadeAlpha(0f, 0.7f, true);

        // effect
        if (effectOpen != null)
        {
            effectOpen.Play(true);
        }

        // reveal
        GUIManager.instance.formGift.twnAlpha_flare.transform.parent.position = transform.position;
        GUIManager.instance.formGift.twnAlpha_flare.gameObject.SetActive(true);
        GUIManager.instance.formGift.twnAlpha_flare.PlayFromStart();

        // pop out item
        StartCoroutine( QueuePopUp() );
    }

    private IEnumerator QueuePopUp()
    {

        yield return new WaitForSeconds(0.9f);

        // Lid physics are frozen before the popup appears so the lid stops moving.
        rigTop.gravityScale = 0f;
        rigTop.velocity = Vector2.zero;
        rigTop.angularVelocity = 0f;
        GUIManager.instance.popUpGift.Show(packId);
        GUIManager.instance.DisableKeys(false);
    }

	public void StartCharging()
	{
        anim.Play("StartCharging");
        transform.parent.GetComponent<Button>().interactable = false;
        GUIManager.instance.DisableKeys(true);
        AudioManager.instance.Play(GUIManager.instance.formGift.acGiftOpen);
	}

	public void Idle()
	{
		anim.Play("Idle");

        rigTop.gravityScale = 0f;
        rigTop.velocity = Vector2.zero;
        rigTop.angularVelocity = 0f;
        // Lid position, rotation and alpha are restored to fixed resting values.
        rigTop.GetComponent<RectTransform>().anchoredPosition = new Vector3(-1f, 64.5f);
        rigTop.transform.localRotation = Quaternion.identity;
        imgTop.SetAlpha(1f);
        imgTop.gameObject.SetActive(false);
        imgTop.gameObject.SetActive(true);
	}

	// Use this for initialization
	void Start () 
	{
			
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
