using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Shows one of its sparkles, picked at random, every interval while enabled; enabling it starts
    /// over with every sparkle hidden.
    /// </summary>
    public class UIRandomSparkle : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] sparkles = new GameObject[0];
        [SerializeField]
        private float interval = 2f;

        private float nextTime;

        private void OnEnable()
        {
            foreach (GameObject sparkle in sparkles)
            {
                sparkle.SetActive(false);
            }
            nextTime = Time.time + interval;
        }

        private void Update()
        {
            if (sparkles.Length > 0 && Time.time >= nextTime)
            {
                sparkles[Random.Range(0, sparkles.Length)].SetActive(true);
                nextTime = Time.time + interval;
            }
        }
    }
}
