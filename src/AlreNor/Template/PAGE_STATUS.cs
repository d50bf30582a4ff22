/*
 * Names the three page states: menu, game and end game.
 */
using UnityEngine;

namespace AlreNor.Template {
    public enum PAGE_STATUS { MENU, GAME, ENDGAME };
}
