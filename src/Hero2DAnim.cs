/*
 * Shows a hero's Spine animation, and optionally its class intro, from pooled prefabs found by
 * hero id and class name. Each call gives the hero this component's own material and starts a
 * glow: PlayAnimIntro sets _EmissionPower to 30, and Update eases it toward 0 at lerpSpeed.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class Hero2DAnim : MonoBehaviour
{
    public Transform heroT;
    public Transform classIntroT;
    SimplePool heroPool;
    SimplePool classIntroPool;

    const string HERO_PATH = "Prefabs/GUI2/HeroAnim/";
    const string CLASS_INTRO_PATH = "Prefabs/GUI2/ClassIntroAnim/";

    Material heroMat;
    float targetHeroEmi;

    float maxHeroEmi = 30f;
    float lerpSpeed = 10f;

    public void Show(string heroId, bool useClassIntro = true) {

        // =========== SHOW HERO ANIMATION ============
        if (heroPool == null) {
            heroPool = new SimplePool();
        }
        EvneLin.Utils.ReplaceTransformRef(ref heroT, heroPool.GetObject(HERO_PATH + heroId).transform);

        if (heroMat == null) {
            // The material is copied once, from the first hero shown, and that same copy is
            // assigned to every hero shown afterwards.
            heroMat = new Material(heroT.GetComponentInChildren<SkeletonGraphic>().material);
        }
        heroT.GetComponentInChildren<SkeletonGraphic>().material = heroMat;


        // =========== SHOW CLASS INTRO ANIMATION ============
        if (useClassIntro) {
            if (classIntroPool == null) {
                classIntroPool = new SimplePool();
            }
            EvneLin.Utils.ReplaceTransformRef(ref classIntroT, classIntroPool.GetObject(CLASS_INTRO_PATH + ConfigManager.GetHeroClassName(heroId)).transform);
        }


        PlayAnimIntro();
	}

	private void Update()
	{
		float currentHeroEmi = GetHeroEmi();

		if (currentHeroEmi != targetHeroEmi)
		{
			// Each frame closes deltaTime × lerpSpeed of the gap; at 60 fps with speed 10, 30
			// falls to 25, then to about 20.8.
			SetHeroEmi(Mathf.Lerp(currentHeroEmi, targetHeroEmi, Time.deltaTime * lerpSpeed));
		}

	}

	public void PlayAnimIntro (float speed = 10f)
	{
		lerpSpeed = speed;

		// Set Shader Properties for Hero Emi, and calculate calculated Emi value
		SetHeroEmi(maxHeroEmi);
		targetHeroEmi = 0;
	}


	private void SetHeroEmi(float value) {
		heroMat.SetFloat("_EmissionPower", value);
	}
	private float GetHeroEmi() {
		return heroMat.GetFloat("_EmissionPower");
	}

}
