// Stand-in of the host framework: search criteria an instrument declares it supports (named by typeof only).
namespace torneTec.Visualization.Searching
{
    public class SearchCriterionFullText
    {
    }

    public class SearchCriterionInstrumentName
    {
    }

    public class SearchCriterionVariableName
    {
    }

    public class SearchCriterionUnconnected
    {
    }

    public class SearchCriterionInvalidConnection
    {
    }
}
