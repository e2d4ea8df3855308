/*
 * Maps a loader kind to a loader that feeds swf class lists back to a SwfExporter. AVM_1 builds
 * one that drives a Flash movie, and AVM_2 builds one that uses an AS3ClassExtractor.
 */
namespace ar.com.jalvofen.ASClassExporter.SwfDataLoader
{
	/// <summary>
	/// Summary description for SwfDataLoaderFactory.
	/// </summary>

	public enum SwfDataLoaderType
	{
		AVM_1,
		AVM_2
	}

	public class SwfDataLoaderFactory
	{
		public SwfDataLoaderFactory()
		{
		}

		public ISwfDataLoader Create(SwfExporter exporter, SwfDataLoaderType type)
		{
			ISwfDataLoader dataLoader = null;

			// Any value outside the two cases leaves the result null.
			switch (type)
			{
				case SwfDataLoaderType.AVM_1:
					dataLoader = new SwfDataLoader_AVM1(exporter);
					break;
				case SwfDataLoaderType.AVM_2:
					dataLoader = new SwfDataLoader_AVM2(exporter);
					break;
			}
			return dataLoader;
		}
	}
}
