namespace ar.com.jalvofen.ASClassExporter.SwfDataLoader
{
	/// <summary>
	/// Summary description for ISwfDataLoader.
	/// </summary>
	public interface ISwfDataLoader
	{
		/// <summary>
		/// Initialize must run before the first LoadNextSwf.
		/// </summary>
		void LoadNextSwf(string file);
		void Initialize();
	}
}
