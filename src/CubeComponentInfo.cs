/*
 * Holds one cube reward entry's key, type, display name, weights and duplicate experience.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class CubeComponentInfo
{
  public string key, type, nameDisplay;
  public int weight, startWeight, endWeight, expDuplicated;
}
