/*
 * Names seven rating message states, from OK through CLOSED.
 */
using UnityEngine;

namespace AlreNor.Services.MetaGame.Rating
{
    public enum MESSAGE_STATE {OK, YES, NO, RATED, REMIND, DECLINED, CLOSED}
}
