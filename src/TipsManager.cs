/*
 * At each level start, shows the tips for that level one at a time. Each tip is instantiated under
 * this object, and the coroutine waits until it is destroyed before moving on.
 */
using System.Collections;
using UnityEngine;

public class TipsManager : MonoBehaviour
{
    [SerializeField] private Tip[] tips;

    private void Awake()
    {
        GameManager.Instance.EventOnStartLevel += OnLevelStart;
    }

    private void OnLevelStart(int level)
    {
        StartCoroutine(CheckTips(level));
    }

    private IEnumerator CheckTips(int level)
    {
        foreach(var tip in tips)
        {
            if(level == tip.Level)
            {
                var tipGameObject = Instantiate(tip, transform, false).gameObject;
                // A destroyed Unity object compares as false, so the loop ends once the Destroy in
                // Tip.OnExit has taken effect.
                while (tipGameObject)
                    yield return null;
            }
        }
    }
}
