using UnityEngine;
using UnityEngine.UI;


public class RoundsFadeOff : MonoBehaviour
{
    float time;
    Color color;

    // Start is called before the first frame update
    void Start()
    {
        // Keeps the starting colour so the fade can lower alpha while RGB stays the same.
        color = transform.GetComponent<Image>().color;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // Counts only fixed steps, so the banner holds fully visible for its first 2 seconds.
        time += Time.fixedDeltaTime;
        if (time > 2)
        {
            // Each fixed step takes 0.02 off alpha. At a 0.02 s step, a full fade from 1 to 0
            // takes 50 steps, which is one second.
            color = new Color(color.r, color.g,
                              color.b, color.a - 0.02f);
            transform.GetComponent<Image>().color = color;
        }
    }
}
