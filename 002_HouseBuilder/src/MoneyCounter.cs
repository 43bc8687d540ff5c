/*
 * Shows the player's money as text that counts toward each new total, plus coloured floating
 * labels for gains and losses. OnEnable reads the current amount and subscribes to the money
 * manager's three events, and OnDisable removes those listeners. A change event restarts the
 * counting coroutine. Add and subtract events only spawn labels, and gains also play a sound.
 */
using System.Collections;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Text))]
public class MoneyCounter : MonoBehaviour
{
    //Counting speed
    private float animationDuration = 1f;

    //References
    private TMP_Text counterValue;

    //Values
    private long currentValue;
    private long targetValue;

    [Space]
    [Header("Floating Text")]
    [SerializeField] private MoneyFloatingText floatingTextPrefab;
    [SerializeField] private Transform floatingTextParent;
    [SerializeField] private Vector3 startOffset = new Vector3(0, -100f, 0);
    [SerializeField] private Vector3 endPosition = new Vector3(0, 0, 0);
    [SerializeField] private float moveDuration = 1.0f;
    [SerializeField] private float fadeDuration = 0.5f;

    private void OnEnable()
    {
        currentValue = DependencyManager.moneyManager.Money;
        UpdateCounterValue(currentValue);

        DependencyManager.moneyManager.onMoneyChanged.AddListener(OnMoneyChanged);
        DependencyManager.moneyManager.onMoneyAdded.AddListener(OnMoneyAdded);
        DependencyManager.moneyManager.onMoneySubtracted.AddListener(OnMoneySubtracted);
    }

    private void OnDisable()
    {
        DependencyManager.moneyManager.onMoneyChanged.RemoveListener(OnMoneyChanged);
        DependencyManager.moneyManager.onMoneyAdded.RemoveListener(OnMoneyAdded);
        DependencyManager.moneyManager.onMoneySubtracted.RemoveListener(OnMoneySubtracted);
    }

    private void OnMoneyChanged(long value)
    {
        targetValue = value;

        // Stopping first restarts the count from whatever value is shown, so rapid changes never
        // run two animations over the same text.
        StopAllCoroutines();
        StartCoroutine(AnimateMoneyCounting());
    }

    private void OnMoneyAdded(long amount)
    {
        DependencyManager.audioManager.PlaySound(Sound.GettingMoney);
        CreateFloatingText($"+{amount}", Color.green);
    }

    private void OnMoneySubtracted(long amount)
    {
        CreateFloatingText($"-{amount}", Color.red);
    }

    private void CreateFloatingText(string text, Color color)
    {
        if (floatingTextPrefab == null)
        {
            return;
        }

        var floatingText = Instantiate(floatingTextPrefab, floatingTextParent);
        floatingText.Setup(text, color, startOffset, endPosition, moveDuration, fadeDuration);
    }

    private IEnumerator AnimateMoneyCounting()
    {
        float timer = 0f;
        long startValue = currentValue;

        while (timer < animationDuration)
        {
            // Unscaled time keeps the count moving when Time.timeScale is 0.
            timer += Time.unscaledDeltaTime;
            // Mathf.Lerp works in float and clamps t at 1; e.g. from 100 to 300, at timer 0.5 the
            // text shows 200. Float rounding can be off above 16,777,216, which the exact
            // assignment after the loop corrects.
            currentValue = (long)Mathf.Lerp(startValue, targetValue, timer / animationDuration);
            UpdateCounterValue(currentValue);
            yield return null;
        }

        currentValue = targetValue;
        UpdateCounterValue(currentValue);
    }

    private void UpdateCounterValue(long value)
    {
        // Fetched lazily because OnEnable calls this before anything else has set the field;
        // RequireComponent guarantees the component exists.
        if (counterValue == null)
        {
            counterValue = GetComponent<TMP_Text>();
        }

        counterValue.text = value.ToString();
    }
}
