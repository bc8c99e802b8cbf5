/*
 * Screen indexes into the form's mScreens array, and the menu scroll states.
 */
namespace Balls
{

    public enum GameScreen { GS_FIRST_SCREEN, GS_MENU, GS_RULES, GS_GAME, NB_GAMESTATES }

    public enum MenuSate { MS_NORMAL, MS_SCROLL_DOWN, MS_SCROLL_UP }
}
