using UnityEngine;
using System;
using UnityEngine.UI;
using System.Text;

public class FPS_CSharp : MonoBehaviour
{

    /// <summary>
    /// FPS accumulator until the next update
    /// </summary>
    private float accum = 0;

    /// <summary>
    /// FPS accumulation over time
    /// </summary>
    private int frames = 0;

    /// <summary>
    /// Time left to wait before the next recalculation
    /// </summary>
    private float timeleft;

    /// <summary>
    /// Update interval, it's 0.5 a second
    /// </summary>
    private float updateInterval = 0.5f;

    // Awake is called when the script instance
    // is being loaded.
    void Awake()
    {
        timeleft = updateInterval;
    }

    // Update is called once per frame
    void Update()
    {
        timeleft -= Time.deltaTime;
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
        StringBuilder stb = new StringBuilder();
        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            float fps = accum / frames;
            string format = System.String.Format("{0:F2} FPS", fps);
            stb.Append(format);
            stb.Append("; UpdateCount: ").Append(BaseCharacter.totalUpdateInvoke);
            stb.Append("; AnimUpdateCount: ").Append(BaseCharacter.totalAnimUpdateInvoke);
            stb.Append("; movement updated: ").Append(BaseCharacter.totalMovementUpdated);
            text.text = stb.ToString();

            if (fps < 15)
                GetComponent<Text>().color = Color.red;
            else
                if (fps < 40)
                    GetComponent<Text>().color = Color.yellow;
                else
                    GetComponent<Text>().color = Color.green;
            timeleft = updateInterval;
            accum = 0f;
            frames = 0;
        }
    }

    public Text text;

}
