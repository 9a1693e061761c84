/*
 * Upgrade popup that adds nothing to PopUpBase's behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class PopUpUpgrade : PopUpBase 
{
}
