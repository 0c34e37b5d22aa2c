/*
 * Renders the "News" template through the user-tag, HTML-tag and static-tag passes, then fills the
 * skin placeholder. ClassID is read from the current request when the page object is created.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using System.Data.SqlClient;
using DrabeTra;
using CF;
using RALTAFEN.Core;
using RALTAFEN.Pages;

public partial class News : System.Web.UI.Page
{


    /// <summary>
    /// Set in the field initializer, so it is null when the request has no ClassID.
    /// </summary>
    public string ClassID = System.Web.HttpContext.Current.Request["ClassID"];
    public string classname = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        string temp = "";
        StringBuilder sb = new StringBuilder();
        DrabeTra_CMS yl = new DrabeTra_CMS();

        temp = yl.GetAllTag("News");
        //最先解析/**/替换符
        temp = yl.GetUserTag(temp);
        //替换XML部分（对HTML形式的XML）
        temp = yl.ReplaceHtmlTag(temp);

        //替换自定义的字段包含数据库里面的自定义包
        temp = yl.GetStaticTag(temp);


        sb.Append(temp);
        //替换各种所需要的标识符
        sb.Replace("{$Hope_Skin$}", yl.SitSkinName());
        Response.Write(sb.ToString());
    }
}
