using UnityEngine;

/// <summary>
/// A HUD alert (First Attack, Counter, Danger, ...) that shows its text for a set time and then
/// hides itself. While shown its object is active, which is how the HUD tells a busy slot.
/// </summary>
public class FastDisplayItem : MonoBehaviour
{
    public OutlineText outlineText;

    private float remainingTime;

    /// <summary>
    /// Shows the item for the given seconds. Showing it again while shown restarts the time.
    /// </summary>
    public void Show(float seconds)
    {
        remainingTime = seconds;
        gameObject.SetActive(true);
    }

    void Update()
    {
        remainingTime -= Time.deltaTime;

        if (remainingTime <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}
