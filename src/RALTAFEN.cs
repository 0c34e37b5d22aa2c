/*
 * Adds an article loop to the template engine and reads the member cookie name from CookieName.
 */
using System.Configuration;
using DrabeTra;

namespace RALTAFEN.Core
{
}

namespace RALTAFEN.Pages
{
    /// <summary>
    /// 文章模板：&lt;Hope:Article&gt;...&lt;/Hope:Article&gt; 按 YX_Article 逐条重复
    /// </summary>
    public class ArticleCMS : DrabeTra_CMS
    {
        /// <summary>
        /// new hides rather than overrides, so a DrabeTra_CMS reference still runs the product
        /// loop.
        /// </summary>
        public new string ReplaceHtmlTag(string temp)
        {
            return ReplaceLoop(temp, "Article", "select * from YX_Article");
        }
    }
}

namespace RALTAFEN.ProductPages
{
    public class ProductCMS
    {
        public static string GetCookieName()
        {
            return ConfigurationManager.AppSettings["CookieName"];
        }
    }
}
