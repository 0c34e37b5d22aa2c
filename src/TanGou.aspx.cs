/*
 * Handles a group-buy order form and renders the product page it belongs to. When the Flag request
 * value is "Save", the posted order fields are inserted into the TanGou table and a thank-you
 * message is shown; if any exception occurs, its message text is written instead. Either way, Bind
 * then loads the product named by YX_MID into the private fields, and those fields fill the
 * product placeholders of the "TuanGou" template.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using System.Data.SqlClient;
using DrabeTra;
using CF;

public partial class TanGou : System.Web.UI.Page
{
    string strinfo = "";


    /// <summary>
    /// Product fields filled by Bind; they stay null when no product row is found.
    /// </summary>
    private string Proname;
    private string ProBMa;
    private string ProPrice;
    private string ProContent;
    private string Spic;

    private string ProDw;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request["Flag"] == "Save")
        {
            string str = "insert into TanGou (ProInfo,Plany_Num,Plany_Price,ComPany_Name,ComPany_Person,ComPany_Email,ComPany_Tel,ComPany_Post,ComPany_ddr,Content,Pro_ID)";
            str += " values (@ProInfo,@Plany_Num,@Plany_Price,@ComPany_Name,@ComPany_Person,@ComPany_Email,@ComPany_Tel, @ComPany_Post,@ComPany_ddr,@Content,@Pro_ID)";
            // An absent or empty info value is stored as a fixed default text instead.
            if (Request["info"] == null || Request["info"] == string.Empty)
            {
                strinfo = "没有选择";
            }
            else
            {
                strinfo = Request["info"];
            }
            try
            {
                YX_sql exsql = new YX_sql();
                SqlCommand myCommand1 = new SqlCommand(str, exsql.con);
                myCommand1.Parameters.Add(new SqlParameter("@ProInfo", SqlDbType.VarChar, 50));
                myCommand1.Parameters.Add(new SqlParameter("@Plany_Num", SqlDbType.Int));
                myCommand1.Parameters.Add(new SqlParameter("@Plany_Price", SqlDbType.VarChar, 50));
                myCommand1.Parameters.Add(new SqlParameter("@ComPany_Name", SqlDbType.VarChar, 50));
                myCommand1.Parameters.Add(new SqlParameter("@ComPany_Person", SqlDbType.VarChar, 50));
                myCommand1.Parameters.Add(new SqlParameter("@ComPany_Email", SqlDbType.VarChar, 50));
                myCommand1.Parameters.Add(new SqlParameter("@ComPany_Tel", SqlDbType.VarChar, 50));
                myCommand1.Parameters.Add(new SqlParameter("@ComPany_Post", SqlDbType.VarChar, 50));
                myCommand1.Parameters.Add(new SqlParameter("@ComPany_ddr", SqlDbType.VarChar, 50));
                myCommand1.Parameters.Add(new SqlParameter("@Content", SqlDbType.VarChar, 500));
                myCommand1.Parameters.Add(new SqlParameter("@Pro_ID", SqlDbType.Int));
                myCommand1.Parameters["@ProInfo"].Value = strinfo;
                // Convert.ToInt32 turns a missing buy_num into 0 and throws on non-numeric text,
                // which the outer catch reports.
                myCommand1.Parameters["@Plany_Num"].Value = Convert.ToInt32(Request["buy_num"]);
                myCommand1.Parameters["@Plany_Price"].Value = Request["holp_price"];
                myCommand1.Parameters["@ComPany_Name"].Value = Request["com_name"];
                myCommand1.Parameters["@ComPany_Person"].Value = Request["lianxiren"];
                myCommand1.Parameters["@ComPany_Email"].Value = Request["mail"];
                myCommand1.Parameters["@ComPany_Tel"].Value = Request["tel"];
                myCommand1.Parameters["@ComPany_Post"].Value = Request["zip"];
                myCommand1.Parameters["@ComPany_ddr"].Value = Request["address"];
                myCommand1.Parameters["@Content"].Value = Request["beizhu"];
                // ID is passed as text. SqlClient converts it to int when the command runs, so a
                // non-numeric ID fails there and is reported by the catch.
                myCommand1.Parameters["@Pro_ID"].Value = Request["ID"];
                // The connection opens only after every parameter is set, and the inner finally
                // closes it even when the insert fails.
                exsql.Open();
                try
                {
                    myCommand1.ExecuteNonQuery();
                }
                finally
                {
                    exsql.Close();
                }
                DrabeTra.DrabeTra_fc.Show_Msg("谢谢你订购");
            }
            catch (Exception Ex)
            {
                // The exception message is written to the response, and the page still renders
                // below.
                Response.Write(Ex.Message);
            }
        }
        // A missing YX_MID converts to 0.
        Bind(Convert.ToInt32(Request["YX_MID"]));


        StringBuilder sb = new StringBuilder();
        string temp = "";
        DrabeTra_CMS yl = new DrabeTra_CMS();
        //调用模板
        temp = yl.GetMob("TuanGou", yl.TemplateID());

        //替换
        temp = yl.GetUserTag(temp);
        //将HTML型的XML标签换成标签的替换文字

        temp = yl.ReplaceHtmlTag(temp);

        temp = yl.GetStaticTag(temp);



        sb.Append(temp);
        //替换
        sb.Replace("{$Hope_ProID$}", Request["YX_MID"]);
        // A null field removes its placeholder, so a product that was not found renders with empty
        // values.
        sb.Replace("{$Hope_ProName$}", Proname);
        sb.Replace("{$Hope_ProSimg$}", Spic);
        sb.Replace("{$Hope_ProContent$}", ProContent);
        sb.Replace("{$Hope_ProBMa$}", ProBMa);
        sb.Replace("{$Hope_ProPrice$}", ProPrice);

        sb.Replace("{$Hope_Skin$}", yl.SitSkinName());
        Response.Write(sb.ToString());

    }


    /// <summary>
    /// Reads one product by YX_ID and copies its columns into fields by position: 0 YX_BMa, 1
    /// YX_Spic, 2 name, 3 YX_ProCon, 4 YX_ProDw, 5 YX_ProPrice. It returns an empty string, so its
    /// useful result is the fields it sets.
    /// </summary>
    private string Bind(int id)
    {
        StringBuilder sb = new StringBuilder();
        string cmdtxt = "select YX_BMa,YX_Spic,YX_ProductName,YX_ProCon,YX_ProDw,YX_ProPrice from YX_Product where YX_ID=" + id;
        YX_sql exsql = new YX_sql();
        SqlDataReader mydr;
        mydr = exsql.Re_dr(cmdtxt);
        if (mydr.Read())
        {
            Proname = mydr[2].ToString();
            ProBMa = mydr[0].ToString();
            Spic = mydr[1].ToString();
            ProContent = mydr[3].ToString();
            ProDw = mydr[4].ToString();
            ProPrice = mydr[5].ToString();
        }
        mydr.Close();
        return sb.ToString();
    }

}
