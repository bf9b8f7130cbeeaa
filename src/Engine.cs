/// <summary>
/// A part of the hub, named by its tag.
/// </summary>
public interface Engine {
	string getTag ();
}
