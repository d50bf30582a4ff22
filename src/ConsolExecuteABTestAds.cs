/*
 * Mobile console command at Debug/ABTestAds that logs the index field and passes it to
 * CustomAdsManager.Instance.SetABTest.
 */
using MobileConsole;
using UnityEngine;

[ExecutableCommand(name = "Debug/ABTestAds")]
public class ConsolExecuteABTestAds : Command
{
    public bool useless;
    public int  index;

    public override void InitDefaultVariableValue()  {}
    public override void OnVariableValueLoaded()     {}
    public override void OnValueChanged(string varName) {}

    public override void Execute()
    {
        Debug.Log (" ABTEST : "+index);
        CustomAdsManager.Instance.SetABTest (index);
    }
}
