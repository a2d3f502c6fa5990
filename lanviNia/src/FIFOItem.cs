namespace lanviNia
{
	/// <summary>
	/// Description of FIFOItem.
	/// </summary>
	public class FIFOItem
	{
	}
}
