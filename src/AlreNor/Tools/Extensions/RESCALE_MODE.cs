/*
 * Names the two rescale choices, FIT and COVER, for the extensions namespace.
 */
namespace AlreNor.Tools.Extensions {
    public enum RESCALE_MODE { FIT, COVER }
}
