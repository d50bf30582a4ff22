using System.Collections;
using UnityEngine;

/// <summary>
/// Timed buffs bought with an ad or premium currency. The money buff doubles race and ads-time
/// gains while it runs (CoinsController reads IsBonusMoneyRunning). A buff bought again while it
/// runs lasts until the last purchase's time is over.
/// </summary>
public class SpellBehaviour : MonoBehaviour
{
    [SerializeField]
    private float _moneyBuffDuration = 120f;
    [SerializeField]
    private float _cooldownBuffDuration = 120f;

    private int _moneyBuffCount;
    private int _cooldownBuffCount;

    public bool IsBonusMoneyRunning()
    {
        return _moneyBuffCount > 0;
    }

    public bool IsBonusCooldownRunning()
    {
        return _cooldownBuffCount > 0;
    }

    public void ActiveMoneyBuff()
    {
        StartCoroutine(MoneyBuff());
    }

    public void ActiveCooldownBuff()
    {
        StartCoroutine(CooldownBuff());
    }

    /// <summary>
    /// Waits on scaled game time, so a tutorial slow-down stretches the buff too.
    /// </summary>
    private IEnumerator MoneyBuff()
    {
        _moneyBuffCount++;
        yield return new WaitForSeconds(_moneyBuffDuration);
        _moneyBuffCount--;
    }

    private IEnumerator CooldownBuff()
    {
        _cooldownBuffCount++;
        yield return new WaitForSeconds(_cooldownBuffDuration);
        _cooldownBuffCount--;
    }
}
