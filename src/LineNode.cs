/*
 * Holds one line's endpoint ids and display state. SetState loads the available sprite for 0, past
 * for 1 and finished for 3, all tinted white; 2 only tints grey.
 */
using UnityEngine;
using UnityEngine.UI;

public class LineNode : MonoBehaviour
{
	public int idStart;

	public int idEnd;

	public int state;

	public Image image;

	public void SetState(int stateNew)
	{
		if (stateNew != 0)
		{
			if (stateNew != 1)
			{
				if (stateNew != 2)
				{
					// Values outside 0 to 3 change nothing, not even state.
					if (stateNew == 3)
					{
						state = stateNew;
						image.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/Image_LineNodeFinished");
						image.color = Color.white;
					}
				}
				else
				{
					state = stateNew;
					// State 2 keeps whichever sprite was last set.
					image.color = Color.gray;
				}
			}
			else
			{
				state = stateNew;
				image.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/Image_LineNodePast");
				image.color = Color.white;
			}
		}
		else
		{
			state = stateNew;
			image.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/Image_LineNodeAvailable");
			image.color = Color.white;
		}
	}
}
