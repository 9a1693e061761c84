using UnityEngine;
using UnityEngine.UI;
using JsonFx.Json;
using LitJson;

public class PopUpUpgrade : PopUpBase 
{
}
