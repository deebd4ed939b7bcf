// Stand-in for MarkLight's example data enum CardSuit (the suit of an example Card); no suit is named by the code.
namespace MarkLight.Examples.Data
{
    public enum CardSuit { }
}
