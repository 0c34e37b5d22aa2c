/*
 * Renders the "shop" brand-mall template on the first request only; postbacks get no output from
 * this handler. Tags go through the ArticleCMS passes, then the DrabeTra_CMS passes, then the
 * static-tag pass.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DrabeTra;
using CF;
using System.Text;
using System.Data.SqlClient;
using RALTAFEN.Core;
using RALTAFEN.Pages;

public partial class shop : System.Web.UI.Page
{
    YX_sql Exsql = new YX_sql();

    protected void Page_Load(object sender, EventArgs e)
    {

        if (!IsPostBack)
        {

            // The Exsql connection stays open for the whole render and is closed after the
            // response is written.
            Exsql.Open();
            string temp = "";
            StringBuilder sb = new StringBuilder();

            DrabeTra_CMS yl = new DrabeTra_CMS();
            ArticleCMS ac = new ArticleCMS();

            temp = yl.GetAllTag("shop");
            //最先解析/**/替换符
            temp = ac.GetUserTag(temp);
            //替换XML部分（对HTML形式的XML）
            temp = ac.ReplaceHtmlTag(temp);
            temp = yl.GetUserTag(temp);
            //替换XML部分（对HTML形式的XML）
            temp = yl.ReplaceHtmlTag(temp);


            //替换自定义的字段包含数据库里面的自定义包
            temp = yl.GetStaticTag(temp);

            // A second HTML-tag pass runs on the static-tag output, so any HTML-form tags left at
            // that point are also replaced.
            temp = yl.ReplaceHtmlTag(temp);
            sb.Append(temp);
            //替换批量替换的标识符
            sb.Replace("{$Hope_Context$}", "");
            sb.Replace("{$Hope_Brand$}", "");
            // The type placeholder gets the brand-mall prefix, while Context and Brand are
            // blanked.
            sb.Replace("{$Hope_Type$}", "品牌商城-");
            //替换各种所需要的标识符
            sb.Replace("{$Hope_Skin$}", yl.SitSkinName());
            Response.Write(sb.ToString());
            Exsql.Close();
        }


    }
}
