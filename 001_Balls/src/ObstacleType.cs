/*
 * Obstacle behaviours, which Level reads as integers from 0 to 3.
 */
namespace Balls
{
    public enum ObstacleType { OT_REBOUND, OT_DEATH, OT_PHYSICS, OT_FINISH }
}
