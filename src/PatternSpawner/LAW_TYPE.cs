/*
 * Names the two spawn law kinds, RANDOM_PROBA and LEVEL.
 */
namespace PatternSpawner
{
    public enum LAW_TYPE { RANDOM_PROBA, LEVEL} 
}
