/*
 * Holds two flags that tell whether half of the step goal and the full step goal have been
 * reached.
 */
namespace LanraTec.Core.Models
{
    public class AchievementsModel
    {
        public bool HalfStepsGoalAchieved { get; set; }
        public bool StepsGoalAchieved { get; set; }
    }
}
