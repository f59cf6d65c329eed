/*
 * The strengths and kinds of feedback that IAppUtils.PerformHapticFeedback takes.
 */
namespace Common.DependencyServices
{
    public enum HapticFeedbackLevel
    {
        Light,
        Medium,
        Sharp,
        Low,
        High,
        LongPress,
        Selection
    }
}
