/*
 * Obstacle animation modes, which Level reads as integers from 0 to 3.
 */
namespace Balls
{
    public enum AnimType { AT_NONE, AT_ON_COLLIDE_RESET, AT_ON_COLLIDE_NO_RESET, AT_LOOP }
}
