/*
 * Training pop-up whose only member is a singleton, cached lazily from the scene lookup helper.
 */
using UnityEngine;

public class PopUpTraining : PopUpBase2
{
    private static PopUpTraining _instance;
    public static PopUpTraining instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpTraining>()[0];
            }
            return _instance;
        }
    }
    
}
