using UnityEngine;
using TMPro;

/// <summary>
/// Holds the coin total that coins add to and shows it as text.
/// </summary>
public class CoinUIController : MonoBehaviour
{
    public int coinCount;

    private TextMeshProUGUI text;

    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        coinCount = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // Rewritten every frame, so a change to coinCount shows on the next frame.
        text.text = "- " + coinCount.ToString();
    }
}
