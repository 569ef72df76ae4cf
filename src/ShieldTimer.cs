using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the seconds left of the raised shield. The shield code shows this object and sets
/// TimeLeft; the text then counts down each frame until the object is hidden again.
/// </summary>
public class ShieldTimer : MonoBehaviour
{
    private Text timerText;

    public float TimeLeft { get; set; }

    void Awake()
    {
        timerText = GetComponent<Text>();
    }

    void Update()
    {
        TimeLeft -= Time.deltaTime;
        // The shield is lowered on the frame its time runs out, so the text stops at 0.
        if (TimeLeft < 0f)
        {
            TimeLeft = 0f;
        }

        timerText.text = TimeLeft.ToString("0.0");
    }
}
