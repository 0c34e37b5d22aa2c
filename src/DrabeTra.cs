using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using CF;

namespace DrabeTra
{
    public class DrabeTra_fc
    {
        /// <summary>
        /// 弹出提示
        /// </summary>
        public static void Show_Msg(string msg)
        {
            HttpContext.Current.Response.Write("<script>alert('" + msg + "');</script>");
        }

        /// <summary>
        /// 弹出提示后转到 url
        /// </summary>
        public static void Show_Msg(string msg, string url)
        {
            HttpContext.Current.Response.Write("<script>alert('" + msg + "');location.href='" + url + "';</script>");
        }
    }

    /// <summary>
    /// 模板引擎
    /// </summary>
    public class DrabeTra_CMS
    {
        public string Hope_SitUrl = ConfigurationManager.AppSettings["SitUrl"];

        public string TemplateID()
        {
            return ConfigurationManager.AppSettings["TemplateID"];
        }

        public string SitSkinName()
        {
            return ConfigurationManager.AppSettings["SkinName"];
        }

        /// <summary>
        /// 读取模板 Template/模板号/name.html
        /// </summary>
        public string GetMob(string name, string templateId)
        {
            return File.ReadAllText(HttpContext.Current.Server.MapPath("~/Template/" + templateId + "/" + name + ".html"));
        }

        public string GetAllTag(string name)
        {
            return GetMob(name, TemplateID());
        }

        /// <summary>
        /// /*Name*/ 换成用户自定义的模板块
        /// </summary>
        public string GetUserTag(string temp)
        {
            return Regex.Replace(temp, @"/\*(\w+)\*/", m => GetMob(m.Groups[1].Value, TemplateID()));
        }

        /// <summary>
        /// &lt;Hope:Product&gt;...&lt;/Hope:Product&gt; 按审核过的商品逐条重复
        /// </summary>
        public string ReplaceHtmlTag(string temp)
        {
            return ReplaceLoop(temp, "Product", "select * from YX_Product where YX_Veri=1");
        }

        protected string ReplaceLoop(string temp, string tag, string sql)
        {
            // Singleline lets a block span lines, and the lazy group pairs each opening tag with
            // the nearest closing one. The query runs once per block.
            return Regex.Replace(temp, "<Hope:" + tag + ">(.*?)</Hope:" + tag + ">", m =>
            {
                StringBuilder sb = new StringBuilder();
                using (SqlDataReader dr = new YX_sql().Re_dr(sql))
                    while (dr.Read())
                    {
                        // Each row starts from a fresh copy of the block. A row with YX_ID 5 turns
                        // {$YX_ID$} into 5, and markers that name no column are left for
                        // GetStaticTag. When there are no rows, the block becomes empty.
                        StringBuilder row = new StringBuilder(m.Groups[1].Value);
                        for (int i = 0; i < dr.FieldCount; i++)
                            row.Replace("{$" + dr.GetName(i) + "$}", dr[i].ToString());
                        sb.Append(row);
                    }
                return sb.ToString();
            }, RegexOptions.Singleline);
        }

        /// <summary>
        /// 站点地址和数据库里的自定义标签 YX_Label
        /// </summary>
        public string GetStaticTag(string temp)
        {
            StringBuilder sb = new StringBuilder(temp);
            sb.Replace("{$Hope_SitUrl$}", Hope_SitUrl);
            // Labels are applied in read order, so a {$X$} inside a label's content is replaced
            // only if label X is read later.
            using (SqlDataReader dr = new YX_sql().Re_dr("select LabelName,LabelContent from YX_Label"))
                while (dr.Read())
                    sb.Replace("{$" + dr["LabelName"] + "$}", dr["LabelContent"].ToString());
            return sb.ToString();
        }
    }
}
