using System.Linq;
using System.Xml.Linq;

namespace NetFwBase {
  /// <summary>
  /// Splits the document into its description and markup parts and hands both to XmlBaseReader.
  /// </summary>
  public class FwBaseBuilder {
    private readonly XmlBaseReader _xmlBaseReader;
    public FwBaseBuilder (XContainer doc) {
      var mainElement = doc.Elements ().ToList ()[0];
      var descriptionElement = mainElement.Elements ().ToList ()[0];
      // The first child holds the replace rules and the second the parameter description; the
      // reader takes the description first.
      var markoupElement = mainElement.Elements ().ToList ()[1];
      _xmlBaseReader = new XmlBaseReader (markoupElement, descriptionElement);
    }
    /// <summary>
    /// Each access builds a new tree, so keep the result if you need it more than once.
    /// </summary>
    public Data RulesTree => _xmlBaseReader.GetRulesTree ();
    public FwPath DesctiptionTree => _xmlBaseReader.GetDescriptionTree ();

    public FwPath FullTree => _xmlBaseReader.GetFullTree ();
  }
}
