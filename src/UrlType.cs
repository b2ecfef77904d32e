/*
 * Three classes an address can fall into: web, local page, rejected.
 */
namespace vstoStudy
{
    // UrlValidator.GetUrlType 的结果
    public enum UrlType
    {
        Network,
        Local,
        Invalid
    }
}
