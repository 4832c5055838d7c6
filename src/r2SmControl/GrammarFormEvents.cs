/*
 * Delegate types for the grammar form's events, including the two handlers that return grammar
 * nodes through an out array.
 */
namespace Velneto.RISr2.r2SmControl
{
	public delegate void UpdateGrammarEventHandler(object sender, GrammarEventArgs args);
	public delegate void FloatFormEventHandler(object sender);
	public delegate void CommandsNeededHandler(object sender, string grammar, string concept, out NodeData[] commands);
	public delegate void ConceptsNeededHandler(object sender, string grammar, bool active, out NodeData[] concepts);
}
