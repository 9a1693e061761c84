/*
 * Yes/no popup with no behaviour beyond the base fade-in and fade-out.
 */
using UnityEngine;
using LitJson;




public class PopUpEquip : PopUpBase {

	



}
