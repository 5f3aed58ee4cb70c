/*
 * Lists the kinds of workflow trigger; Timer is the only member and so also the default value.
 */
namespace DO.Workflows
{
    public enum TriggerType
    {
        Timer
    }
}
