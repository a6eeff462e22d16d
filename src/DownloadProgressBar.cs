using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Animated bar for one download. The shown value eases toward Progress each frame, and error state
/// freezes it until Reset.
/// </summary>
public class DownloadProgressBar : MonoBehaviour
{
    [SerializeField]
    private Image ProgressBar = null;
    [SerializeField]
    private Text NameText = null;
    [SerializeField]
    private Text PercentageText = null;

    private float currentPercentage = 0;
    private float displayedPercentage = 0;

    private string downloadName = "NO DOWNLOAD";

    private bool error = false;

    /// <summary>
    /// Progress value.
    /// </summary>
    public float Progress
    {
        get { return currentPercentage; }
        set
        {
            // Not clamped. The bar scale uses the raw value and only the percent text is clamped.
            currentPercentage = value;
        }
    }

    /// <summary>
    /// Name for download.
    /// </summary>
    public string Name
    {
        get { return downloadName; }
        set
        {
            downloadName = value;
            NameText.text = downloadName;
        }
    }

    private void Update()
    {
        if (!error)
            UpdatePercentage();
    }

    private void UpdatePercentage()
    {
        // lerp up or down to the percentage target
        if (displayedPercentage != currentPercentage)
        {
            // MoveTowards takes the last tiny step, where the lerp alone stalls a rounding step short of the target
            displayedPercentage = Mathf.MoveTowards(Mathf.Lerp(displayedPercentage, currentPercentage, 0.2f), currentPercentage, 0.0001f);
        }

        // The x scale is the displayed fraction, so 0.5 draws the bar at half width.
        ProgressBar.rectTransform.localScale = new Vector3(displayedPercentage, 1, 1);

        // Any value of 1 or more shows DONE! instead of a percent.
        if (displayedPercentage < 1)
        {
            // For example, 0.456 becomes "46%".
            PercentageText.text = string.Format("{0}%", (Mathf.Clamp01(displayedPercentage) * 100).ToString("F0"));
        }
        else
        {
            PercentageText.text = "DONE!";
        }
    }

    /// <summary>
    /// Sets this progress bar as done
    /// </summary>
    public void SetDone()
    {
        currentPercentage = 1;
        // Both values are set so the bar jumps to full instead of easing.
        displayedPercentage = 1;

        UpdatePercentage();
    }

    /// <summary>
    /// Sets this bar as error state
    /// </summary>
    public void SetError(string error)
    {
        currentPercentage = 0;
        displayedPercentage = 0;

        UpdatePercentage();

        // This runs after UpdatePercentage so the error text replaces the "0%" it wrote. The flag
        // then stops Update from overwriting it.
        PercentageText.text = error;
        this.error = true;
    }

    /// <summary>
    /// Resets this Progress bar for use again
    /// </summary>
    public void Reset()
    {
        currentPercentage = 0;
        displayedPercentage = 0;

        downloadName = "NO DOWNLOAD";

        UpdatePercentage();

        NameText.text = downloadName;

        error = false;
    }
}
