/*
 * Two execution kinds; Background is 0 and thus the default.
 */
namespace Assets.scripts.Kernel.Tasks
{
    public enum TaskExecutionType
    {
        Background,
        Blocking
    }
}
