/*
 * Options for a multi-state display: what it shows (LED, text, both or custom) and where the text
 * sits beside the LED. The values are explicit because COM clients pass the numbers.
 */
namespace torneTec.Common.Automation.Enums
{
    public enum MultiStateDisplayModeConstants
    {
        MultiStateDisplayModeLed = 0,
        MultiStateDisplayModeText = 1,
        MultiStateDisplayModeLedAndText = 2,
        MultiStateDisplayModeCustom = 3
    }

    public enum MultiStateLayoutConstants
    {
        msstMultiStateLayoutFull = 0,
        msstMultiStateLayoutTextRight = 1,
        msstMultiStateLayoutTextLeft = 2,
        msstMultiStateLayoutTextBottom = 3,
        msstMultiStateLayoutTextTop = 4
    }
}
