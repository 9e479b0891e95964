// Stands in for the ArabicSupport plug-in: src imports the namespace and calls nothing in it.
namespace ArabicSupport
{
	internal static class ArabicFixer
	{
	}
}
