/*
 * Shared WaitForSeconds instances that coroutines can yield repeatedly instead of allocating a new
 * one per wait. The fields are public and not readonly, so reassigning one changes it for every
 * user.
 */
using UnityEngine;

public static class StaticWaitForSeconds
{
    public static WaitForSeconds wfs0_05 = new WaitForSeconds(0.05f);
    public static WaitForSeconds wfs0_15 = new WaitForSeconds(0.15f);
    public static WaitForSeconds wfs0_5 = new WaitForSeconds(0.5f);
    public static WaitForSeconds wfs0_25 = new WaitForSeconds(0.25f);
    public static WaitForSeconds wfs0_75 = new WaitForSeconds(0.75f);
    public static WaitForSeconds wfs3 = new WaitForSeconds(3f);
    public static WaitForSeconds wfs1_5 = new WaitForSeconds(1.5f);
    public static WaitForSeconds wfs1 = new WaitForSeconds(1f);
}
