internal sealed partial class MainPass
{
	// set while the lines of the designer's InitializeComponent method are converted (its event wireups can become
	// Handles clauses); cleared at each member's end
	public bool InInitializeComponent;
}
