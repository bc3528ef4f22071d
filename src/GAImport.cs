/*
 * Sends design events through GA.API.Design.NewEvent. Each event name is built by filling a
 * colon-separated template with the call's arguments.
 */
using ChinesePokerAI;
using GameBase;

public class GAImport
{
    private const string csDoubleUI = "DoubleUI:{0}:{1}";

    private const string csRecommendUI = "RecommendUI:{0}";

    private const string csStartComparCardeUI = "StartCompareCardUI:{0}";

    private const string csNewPlayerHelp = "NewPlayerHelp";

    public GAImport()
    {
    }

    public static void DoubleUIEvent(int duanIndex, bool opt)
    {
        // string.Format writes a bool as "True" or "False", so DoubleUIEvent(2, true) sends
        // "DoubleUI:2:True".
        GA.API.Design.NewEvent(string.Format(csDoubleUI, duanIndex, opt));
    }

    public static void RecommendUIEvent(string PriorityPolicy)
    {
        GA.API.Design.NewEvent(string.Format(csRecommendUI, PriorityPolicy));
    }

    public static void StartCompareCardUIEvent(bool isManuallySubmit)
    {
        GA.API.Design.NewEvent(string.Format(csStartComparCardeUI, isManuallySubmit));
    }

    public static void NewPlayerHelpUIEvent()
    {
        GA.API.Design.NewEvent(csNewPlayerHelp);
    }

    
}
