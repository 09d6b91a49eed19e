/*
 * Synchronises a drawing file's process data into a PDM vault and the Manage SQL database.
 * UpdatePdmCard drives a run. It reads the drawing's process XML by reflection through
 * GetCaxaXmlStr and checks every process step against Manage lookup lists with CheckGxModel.
 * Through the IApi2 vault API it writes the drawing's data card and links the drawing to its
 * design part. It then replaces the step rows with UpdateManageGX and updates the item's status
 * and file reference with UpdateManageItemnumber and UpdateManageRef. All SQL text comes from the
 * two GetSqlStr overloads, where the vault name in pdmvault chooses the parent table. Settings
 * live in static fields shared by every instance; they are read at type load and read again by the
 * constructor after it loads setting.ini.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENTEBEX.BLL;
using System.Data;
using System.Data.SqlClient;
using BELROVAN;
using System.IO;
using FENTEBEX.Model;
using SolroVel.Utils;
using SolroVel.DAL;
using ALNEVIASyncTool.BLL;
using System.Windows.Forms;
using System.Reflection;

namespace FENTEBEX.BLL
{
    /// <summary>
    /// Holds no state apart from the static settings below. Each database method opens its own Db2
    /// connection. The vault-facing methods load their own IApi2 instance, except GetPdmCardValue,
    /// which uses the instance UpdatePdmCard passes in.
    /// </summary>
    public class CaXaUtil
    {
        /// <summary>
        /// Vault name and login passed to api.Init. pdmvault also selects the parent table in every
        /// GetSqlStr query, so changing it changes which tables are read and written.
        /// </summary>
        private static string pdmvault = INIUtil.GetSetting("VaultName", "PDM");
        private static string pdmuid = INIUtil.GetSetting("VaultUid", "PDM");
        private static string pdmpwd = INIUtil.GetSetting("VaultPwd", "PDM");

        /// <summary>
        /// Manage database login, handed to ManageDb.init before any Db2 connection is opened with
        /// ManageDb.open.
        /// </summary>
        private static string server = INIUtil.GetSetting("DBServer", "Manage");
        private static string dbname = INIUtil.GetSetting("Database", "Manage");
        private static string user = INIUtil.GetSetting("DBUid", "Manage");
        private static string pwd = INIUtil.GetSetting("DBPwd", "Manage");
        private static string LocalDir = INIUtil.GetSetting("LocalDir", "Dir");
        private static string status1 = INIUtil.GetSetting("Status1","PDM");
        /// <summary>
        /// Folder under INIUtil.AssemblyDirectory that holds the vault API assembly and the interop
        /// assembly. GetCaxaXmlStr and both API loads combine the two paths.
        /// </summary>
        private static string BelroVanDir = INIUtil.GetSetting("BelroVanDir", "Dir");


        /// <summary>
        /// The static initialisers run before setting.ini is loaded here, so they take whatever
        /// INIUtil held at type load. The constructor loads the file and reads every setting again.
        /// Because the fields are static, constructing any instance overwrites the settings seen by
        /// all instances.
        /// </summary>
        public CaXaUtil()
		{
            INIUtil.loadLocalSetting("setting.ini");//此方法从setting.ini配置文件读取下列变量值
            pdmvault = INIUtil.GetSetting("VaultName", "PDM");
            pdmuid = INIUtil.GetSetting("VaultUid", "PDM");
            pdmpwd = INIUtil.GetSetting("VaultPwd", "PDM");
            server = INIUtil.GetSetting("DBServer", "Manage");
            dbname = INIUtil.GetSetting("Database", "Manage");
            user = INIUtil.GetSetting("DBUid", "Manage");
            pwd = INIUtil.GetSetting("DBPwd", "Manage");
            LocalDir = INIUtil.GetSetting("LocalDir", "Dir");
            status1 = INIUtil.GetSetting("Status1", "PDM");
            BelroVanDir = INIUtil.GetSetting("BelroVanDir", "Dir");
		}


        /// <summary>
        /// 更新PDM数据库上传的CADDS 的cappxml，
        /// 写PDM数据卡，
        /// 生成引用，
        /// 写Manage表 PlansOfManagement，以及 ManageParts，
        /// </summary>
        /// <returns></returns>
        public bool UpdatePdmCard(string CaxaFileName)
        {
            // Opens the log context for this run; the Log2.I and Log2.E calls below write into it.
            Log2.build("UpdatePdmCard", true, true);
            Log2.I("Start...CaxaFileName.value =" + CaxaFileName + " ");

            // Stays false on every early return. It becomes true only after the card, the
            // reference and the step rows have been written; the status and reference updates
            // further down do not change it.
            bool returnBool = false;

            bool b_GetCaxaXml=false;//完成读取CaXa的标志
            bool b_checkin = false;
            bool b_checkout = false;

            string str_CappXml="";
            string DesignFilePath="";//从数据卡找到的设计文件
            string DesignFolderPath="";//设计文件文件夹路径
            bool b_existPdmFile=false;//是否要更新pdm文件
            string querypath = "";

            // fileid first holds the drawing's id and later the design part's id. DescFileID keeps
            // the drawing's id, which is checked in and passed to UpdateManageGX and
            // UpdateManageRef. It stays 0 when no design part is found.
            int fileid = 0;
            int DescFileID = 0;
            try
            {
                // Must run before CheckGxModel, UpdateManageItemnumber and UpdateManageRef, which
                // open connections with ManageDb.open but do not call init themselves.
                ManageDb.init(server,
                    user,
                    pwd,
                    dbname, null);//=>从setting获得的数据库登陆信息
                Log2.I("ManageDb.init = " + server + "," + user);

                // The vault API is loaded from the BelroVanDir folder. If the file is missing or the
                // type cannot be created, the call throws into the outer catch and the method
                // returns false.
                IApi2 api = Loader.LoadInstance <IApi2>(Path.Combine(INIUtil.AssemblyDirectory, BelroVanDir, "ALNEVIA.PDM.dll"),
                    "ALNEVIA.PDM.Api2", false);
                Log2.I($"api.Init(pdmvault, pdmuid, pdmpwd){pdmvault},{pdmuid}，api is {api}");
                // Init must come before every other api call. If it throws, the exception goes to
                // the outer catch, which shows it and returns false.
                api.Init(pdmvault, pdmuid, pdmpwd);//=>如果转换不成功 会抛异常

                // Both are replaced by the out parameters of LoadCaxaXMLData. The empty instances
                // are never read, because a blank XML string returns before the step list is used.
                GarviliaXMLDataModel cXmlFileInfo = new GarviliaXMLDataModel();//缓存文件信息
                List<GarviliaXmlGXDataModel> lstGxModel = new List<GarviliaXmlGXDataModel>();//缓存工序清单信息

                // GetCaxaXmlStr returns an empty string instead of throwing when the interop
                // assembly or its call fails. That failure therefore reaches the blank-string
                // branch below.
                str_CappXml = GetCaxaXmlStr(CaxaFileName);
                if (str_CappXml != null)
                    Log2.I(string.Format("XmlStr.Lengt {0},ret= {1} ", str_CappXml.Length, b_GetCaxaXml));
                else
                    Log2.I("XmlStr is Null ");
                if (str_CappXml != null && str_CappXml.Trim() != "")
                {
                    Log2.I(string.Format("XmlStr.lengt = {0} ", str_CappXml.Length));
                    XmlUtil xmlutil = new XmlUtil();
                    // b_GetCaxaXml gates every vault and Manage write below. When parsing fails,
                    // those writes are skipped and the method returns false without showing a
                    // message.
                    b_GetCaxaXml = xmlutil.LoadCaxaXMLData(str_CappXml, out cXmlFileInfo, out lstGxModel);//将xml内容装入c#模型，所有的标记也装入了
                    Log2.I(string.Format("LoadXmlStatus = {0} ", b_GetCaxaXml));

                    Log2.I("CappXmlInfo.CloseFile()");

                }
                else
                {
                    // Blank or whitespace-only XML is reported as a licensing problem with the
                    // drawing software. The user is told and nothing is written to the vault or to
                    // Manage.
                    returnBool = false;
                    MessageBox.Show("Caxa文件数据读取失败，请确认Caxa软件及开发组件已激活许可", "Caxa数据读取异常");
                    Log2.I("Caxa文件数据读取失败，请确认Caxa软件及开发组件已激活许可", "Caxa数据读取异常");
                    return returnBool;
                }

                //检查工序模型是否正常
                if (lstGxModel.Count > 0)
                {
                    string CheckReturnMSG = "";
                    bool returnCheck = CheckGxModel(lstGxModel, ref CheckReturnMSG);
                    if (returnCheck == false)
                    {
                        returnBool = false;
                        MessageBox.Show(CheckReturnMSG, "工序清单数据有误");
                        return returnBool;
                    }
                }

                if (b_GetCaxaXml)  //=>如果读取caxaxml成功就继续
                {
                    //synccadds 1
                    //获取pdm中的数据卡，
                    string pdmItemnumber = GetPdmCardValue(api, CaxaFileName, "plm_条目号");
                    if (pdmItemnumber.Trim() == "")
                    {
                        returnBool = false;
                        MessageBox.Show("SWM条目号(plm_条目号)为空！", "PDM数据卡数据有误");
                        return returnBool;
                    }


                    //写入各字段的val
                    //synccadds 2 
                    Log2.I("查找图号 = " + cXmlFileInfo.Itemlingjiantuhao + " ");
                    // Searches the vault for files whose drawing-number card variable equals the
                    // number parsed from the XML; the leading "=" is part of the search value
                    // passed to FindFiles2. Only files that match the extension filter are
                    // returned.
                    List<ParamV1> paramList = new List<ParamV1>();
                    paramList.Add(new ParamV1 { Item1 = "swm_图号", Item2 = "=" + cXmlFileInfo.Itemlingjiantuhao });
                    List<ParamV1> returnList = api.FindFiles2(paramList, "", true, null, "*.SLDPRT");
                    Log2.I($" returnList.Count = {returnList.Count}");
                    // When no design part matches, the card, reference and step updates are all
                    // skipped and returnBool stays false. The item-number block further down still
                    // runs, with DescFileID still 0.
                    if (returnList != null && returnList.Count > 0)
                    {
                        // Item1 of the first result is cast to the file path and any further
                        // matches are ignored. Two parts with the same drawing number therefore
                        // resolve to whichever one FindFiles2 lists first.
                        DesignFilePath = (string)returnList[0].Item1;
                        Log2.I(" DesignFilePath = " + DesignFilePath);
                        //1改变更新文件权限
                        //2在SWPDM写入数据，并添加引用
                        //3取消更新权限
                        //4插入manage数据，并

                        querypath = CaxaFileName;

                        // The drawing is checked out before SetPDMVar writes its card, and one of
                        // the two branches below checks it in again. b_checkout is only logged, so
                        // a failed check-out does not stop the write.
                        DescFileID=fileid = api.GetFileIdByPath(querypath, out _);
                        b_checkout = api.CheckOut(fileid);
                        Log2.I($" b_checkout = {b_checkout}");

                        DesignFolderPath = api.GetFolderPath(DesignFilePath);//=>得到设计文件路径不带文件名
                        Log2.I(" DesignFolderPath = " + DesignFolderPath);

                        // Maps each card variable name to a field D1 to D38 of the parsed XML
                        // model. The keys must match the card's variable names exactly. A
                        // duplicate key makes Add throw, which ends the run in the outer catch.
                        Dictionary<string, object> item_paramlist = new Dictionary<string, object>();
                        item_paramlist.Add("plm_产品名称", cXmlFileInfo.D1);
                        item_paramlist.Add("plm_产品图号", cXmlFileInfo.D2);
                        item_paramlist.Add("swm_中文名称", cXmlFileInfo.D3);
                        item_paramlist.Add("swm_图号", cXmlFileInfo.D4);
                        item_paramlist.Add("plm_修订版", cXmlFileInfo.D5);
                        item_paramlist.Add("plm_净重", cXmlFileInfo.D6);
                        item_paramlist.Add("swm_规格", cXmlFileInfo.D7);
                        item_paramlist.Add("swm_材质", cXmlFileInfo.D8);
                        item_paramlist.Add("plm_截面图号", cXmlFileInfo.D9);
                        item_paramlist.Add("swm_数量", cXmlFileInfo.D10);
                        item_paramlist.Add("plm_客户", cXmlFileInfo.D11);
                        item_paramlist.Add("plm_产线", cXmlFileInfo.D12);
                        item_paramlist.Add("plm_其他", cXmlFileInfo.D13);
                        item_paramlist.Add("plm_标准工艺编号", cXmlFileInfo.D14);
                        item_paramlist.Add("plm_材料类型", cXmlFileInfo.D15);
                        item_paramlist.Add("plm_材质密度", cXmlFileInfo.D16);
                        item_paramlist.Add("swm_表面处理", cXmlFileInfo.D17);
                        item_paramlist.Add("plm_备注", cXmlFileInfo.D18);
                        item_paramlist.Add("plm_备用", cXmlFileInfo.D19);
                        item_paramlist.Add("plm_下料长", cXmlFileInfo.D20);
                        item_paramlist.Add("plm_下料宽", cXmlFileInfo.D21);
                        item_paramlist.Add("plm_下料长度公差", cXmlFileInfo.D22);
                        item_paramlist.Add("plm_下料宽度公差", cXmlFileInfo.D23);
                        item_paramlist.Add("plm_板材长度修边量", cXmlFileInfo.D24);
                        item_paramlist.Add("plm_板材宽度修边量", cXmlFileInfo.D25);
                        item_paramlist.Add("plm_材料来源", cXmlFileInfo.D26);
                        item_paramlist.Add("plm_重量系数", cXmlFileInfo.D27);
                        item_paramlist.Add("plm_是否左右各半", cXmlFileInfo.D28);
                        item_paramlist.Add("plm_原材料", cXmlFileInfo.D29);
                        item_paramlist.Add("plm_型材单位重量", cXmlFileInfo.D30);
                        item_paramlist.Add("plm_长度", cXmlFileInfo.D31);
                        item_paramlist.Add("plm_型材长度修边量", cXmlFileInfo.D32);
                        item_paramlist.Add("plm_长度公差", cXmlFileInfo.D33);
                        item_paramlist.Add("plm_标记", cXmlFileInfo.D34);
                        item_paramlist.Add("plm_处数", cXmlFileInfo.D35);
                        item_paramlist.Add("plm_修改原因", cXmlFileInfo.D36);
                        item_paramlist.Add("plm_caxa签名", cXmlFileInfo.D37);
                        item_paramlist.Add("plm_caxa日期", cXmlFileInfo.D38);

                        Log2.I(" SetPDMVar.start");
                        Log2.I("garviliaCommonDataModel.Itemlingjiantuhao:" + cXmlFileInfo.Itemlingjiantuhao);

                        // Writes every entry of item_paramlist onto the card of the drawing at
                        // querypath.
                        api.SetPDMVar(querypath, item_paramlist, "");

                        // The design part's id replaces the drawing's id in fileid. The folder id
                        // comes back through the out parameter and is only logged.
                        int DesignFileID=fileid = api.GetFileIdByPath(DesignFilePath, out int DesignFolderID);
                        Log2.I($" DesignFileID = {DesignFileID} ,DesignFolderID = {DesignFolderID} ");

                        // The design part is checked out only when a reference must be added.
                        // AddReference2 gets the design path first and the drawing path second.
                        // Both files are then checked in, drawing first. If the reference already
                        // exists, only the drawing is checked in.
                        if (!api.FileinReference(DesignFilePath,querypath))
                        {
                            b_checkout = api.CheckOut(DesignFileID);
                            Log2.I($" DesignFileID_checkout = {b_checkout}");
                            api.AddReference2(DesignFilePath, querypath, 1, false);
                            b_checkin = api.CheckIn(DescFileID);
                            Log2.I($" DescFileID_checkin = {b_checkin}");
                            b_checkin = api.CheckIn(DesignFileID);
                            Log2.I($" DesignFileID_checkin = {b_checkin}");
                        }
                        else
                        {
                            b_checkin = api.CheckIn(DescFileID);
                            Log2.I($" DescFileID_checkin = {b_checkin}");
                        }
                                                                    
                        Log2.I($"  ListGxModel.Count = {lstGxModel.Count}");
                        //update 工序
                        if (lstGxModel != null && lstGxModel.Count > 0)
                        {
                            Log2.I($"  ListGxModel.count= {lstGxModel.Count}，DesignFileID= {DesignFileID}，DesignFolderPath= {DesignFolderPath}");
                            b_existPdmFile = true;
                            if (!UpdateManageGX(lstGxModel, DescFileID, b_existPdmFile))
                            {
                                MessageBox.Show("工序写入Manage失败，详见日志", "Manage数据写入异常");
                                return false;
                            }
                        }
                        else
                        {
                            Log2.I($" 没有工艺步骤， ListGxModel.count= {lstGxModel.Count}");
                        }
                        // Reached only after the vault writes and the step rows have succeeded.
                        returnBool = true;
                    }

                    //synccadds 3
                    //manage更加pdm的卡片修改条目号Itemnumber信息
                    int Fileid = 0;//=>写PDM数据卡后找到数据卡值
                    int Folderid = 0;
                    bool bstatus = false;
                    Dictionary<string, string> returnCardData = new Dictionary<string, string>();
                    //att_data_card1
                    Fileid = api.GetFileIdByPath(CaxaFileName, out Folderid);//file对应dll的函数，根据全路径找到对应的文件特定版本，返回pdm的对象id，
                    returnCardData = api.GetCardData(Fileid, Folderid, "");//返回值是一个列表对象

                    // An empty card, or a blank item number, skips both Manage updates. Their
                    // return values are only logged and never change returnBool.
                    if (returnCardData.Count > 0)
                    {
                        string itemnumber = "";
                        foreach (KeyValuePair<string, string> att in returnCardData)
                        {
                            if (att.Key == "plm_条目号")
                            {
                                itemnumber = att.Value;
                                break;
                            }
                        }

                        if (itemnumber.Trim() != "")
                        {
                            bstatus = UpdateManageItemnumber(itemnumber);
                            Log2.I($"写Manage的条目号:{itemnumber}工艺设计状态：{bstatus}");
                            bstatus = UpdateManageRef(itemnumber, DescFileID);
                            Log2.I($"插入Manage条目号:{itemnumber}的引用文件DestFileID={DescFileID},Status ：{bstatus}");
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Every exception above, whether from the vault, the database or parsing, is shown
                // in a message box and logged, and the method returns false.
                returnBool = false;
                MessageBox.Show(ex.ToString(), "Error");
                Log2.E(ex);
            }
            Log2.I(string.Format(" End = {0}" , returnBool));
            return returnBool;
        }

        /// <summary>
        /// 更新Manage工序数据，工序清单写plans，设备写DPPlant，模具写DPMold,
        /// </summary>
        /// <param name="models">工序检查后的</param>
        /// <param name="DocID">文件id</param>
        /// <param name="b_existPdmFile">是否先删除现有工序</param>
        /// <returns></returns>
        public bool UpdateManageGX(List<GarviliaXmlGXDataModel> models,int DocID, bool b_existPdmFile = false)
        {
            // Replaces the process-step rows of one drawing version in ConfigurationData. It reads
            // the drawing's newest VersionIndex, can soft-delete that version's live rows, then
            // inserts one row per step in list order. An empty list throws at models[0]; like any
            // SQL error, this is caught and gives false.
            Log2.I($" UpdateManage.start().工序数量{models.Count},");
            bool returnBool = false;
            try
            {
                // Calls init again with the static settings, so this method also works without
                // UpdatePdmCard having run first.
                ManageDb.init(server,
                     user,
                     pwd,
                     dbname, null);//=>从setting获得的数据库登陆信息

                using (Db2 db = ManageDb.open())//=>通过ManageDb.open()获得连接
                {

                    GarviliaXmlGXDataModel xmlGXModel = new GarviliaXmlGXDataModel();

                    // Throws ArgumentOutOfRangeException for an empty list. The catch below turns
                    // this into a false result.
                    xmlGXModel = models[0];
                    //main data

                    int ver = 0;
                    int i = 0;

                    string BOMGuid ;

                    //获得版本-----==============
                    
                    string vers = GetSqlStr("queryVersion",DocID);
                    Log2.I("queryVersion string  = " + vers);
                    // The query returns at most one row, the highest VersionIndex for the document
                    // id. With no row, ver stays 0 and the steps are written against version 0.
                    DataTable tab1 = db.query(vers);
                    if (tab1.Rows.Count > 0)
                    {
                        ver = Convert.ToInt32(tab1.Rows[0][0]);
                    }
                    Log2.I($"工艺步骤版本ver = {ver}");

                    //判断是否要删除现有数据
                    if (b_existPdmFile)
                    {
                        string countsqlstr = GetSqlStr("queryExistGX", DocID,ver);

                        db.exec2(countsqlstr);

                        // Soft delete: the matching live rows get isDeleted=1 instead of being
                        // removed. The inserts below then become the only live rows for that
                        // parent and version. rt is the number of rows flagged.
                        string delsqlstr = GetSqlStr("UpdateExistGX", DocID, ver);

                        int rt = db.exec2(delsqlstr);

                        Log2.I($"update return Value：{rt},updateSql:{delsqlstr}");
                    }


                    Log2.I("{i}GarviliaXmlGXDataModel:{m.GxId},{m.GxMould},{m.GxName},{m.GxContent},{m.GxEquipment},{m.GxMould},{m.GxRecordNum},{m.GxRemark}{m.GxHour}");
                    // One BOMGuid is shared by every row inserted in this call, which groups this
                    // set of steps; each call makes a new one.
                    BOMGuid = Guid.NewGuid().ToString();
                    foreach (GarviliaXmlGXDataModel m in models)
                    {
                        Log2.I($"{i}GarviliaXmlGXDataModel:{m.GxId},{m.GxMould},{m.GxName},{m.GxContent},{m.GxEquipment},{m.GxMould},{m.GxRecordNum},{m.GxRemark},{m.GxHour}");

                        // i is the step's 0-based position in the list. GetSqlStr makes it
                        // OrderIndex i and a three-digit Marker for i+1, so the third step gets
                        // OrderIndex 2 and Marker 003.
                        string inputSql = GetSqlStr("insertSql", i, ver, DocID, m, BOMGuid);//insertsql
                        Log2.I($"{i}: insertSql ={inputSql} ");
                        int rt = db.exec(inputSql);//exec执行执行语句a不需要返回执行结果exec2 为执行update、insert、delete语句，返回受影响行数
                        i++;
                        Log2.I($"{i}: rt value:{rt} ");
                        // Set after each insert that does not throw. An exception in any insert
                        // jumps to the catch and gives false.
                        returnBool = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log2.E(ex);
                returnBool = false;
            }
            return returnBool;
        }

        /// <summary>
        /// 更新条目号对应记录的工艺设计状态
        /// </summary>
        /// <param name="Itemnumber">条目号</param>
        /// <returns></returns>
        public bool UpdateManageItemnumber(string Itemnumber)
        {
            //获得更新状态
            //更新
            bool returnBool = false;
            // Opens a connection with the settings from the last ManageDb.init call; UpdatePdmCard
            // makes that call before it gets here.
            Log2.I(" UpdateManageItemnumber.start().更新条目号" + Itemnumber + "的工艺设计状态,");
            try
            {
                using (Db2 db = ManageDb.open())
                {
                    string sqlorder = GetSqlStr("updateStatusSql",Itemnumber);
                    Log2.I("updateStatusSql = " + sqlorder);
                    // rt is the count of updated rows. The SQL touches at most the newest revision
                    // with this item number, so 0 means no record carries it and the method
                    // returns false.
                    int rt = db.exec(sqlorder);
                    Log2.I($"更新条目号记录数:{rt} ");
                    if (rt > 0)
                        returnBool = true;
                }
            }
            catch (Exception ex)
            {
                Log2.E(ex);
            }
            return returnBool;
        }

        /// <summary>
        /// 插入条目号对应记录的文件引用
        /// </summary>
        /// <param name="Itemnumber">条目号</param>
        /// <param name="fileid">文件id</param>
        /// <returns></returns>
        public bool UpdateManageRef(string Itemnumber, int fileid)
        {
            bool returnBool = false;
            // Adds one FilesReferences row linking the drawing's newest record to the item's
            // newest record, unless such a row already exists. It returns true in both cases and
            // false only when a query or insert throws.
            Log2.I(" UpdateManageRef.start().插入条目号" + Itemnumber + "的引用");
            try
            {
                using (Db2 db = ManageDb.open())
                {
                    string sqlorder = GetSqlStr("CountRef", fileid, Itemnumber);
                    Log2.I("CountRefSql = " + sqlorder);
                    // Counts the rows of the full CountRef result. Any existing match skips the
                    // insert, so repeated runs for the same drawing and item add no duplicate
                    // rows.
                    int rt = db.query(sqlorder).Rows.Count;
                    Log2.I($"现有引用记录数:{rt} ");
                    if (rt <= 0)
                    {
                        string inputSql = GetSqlStr("InsertRef", fileid, Itemnumber);//insertsql
                        Log2.I("updateRefSql = " + inputSql);
                        rt = db.exec(inputSql);
                        Log2.I($"已插入引用记录数:{rt} ");
                    }
                    returnBool = true;
                }
            }
            catch (Exception ex)
            {
                Log2.E(ex);
            }
            return returnBool;
        }

        /// <summary>
        /// Makes a value usable inside a single-quoted SQL literal or DataTable.Select literal by
        /// doubling every single quote; null becomes an empty string. Example: a'b becomes a''b.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Builds the SQL for one named query type. value1 and value2 are cast to the type each
        /// branch expects, so passing the wrong type throws InvalidCastException. An unknown type
        /// returns an empty string.
        /// </summary>
        public string GetSqlStr(string type, object value1, object value2 = null)
        {
            string returnStr = "";
            // The drawing's own records, per vault name as in queryVersion and insertSql.
            string parentTable = pdmvault == "NCSE_PDM" ? "obj10140" : pdmvault == "QCSC_PDM" ? "obj10141" : "obj135";

            // Each branch orders by VersionIndex descending and keeps the top row, so the query
            // yields only the document's newest version. Only the three vault names tested here
            // produce a query; any other name leaves returnStr empty.
            if (type == "queryVersion")
            {
                int DocID = (int)value1;
                if (pdmvault == "GARVILIA_PDM")
                {
                    returnStr = string.Format("select top 1  VersionIndex from obj135  as o135 where o135.SWPDMDocumentId='{0}'  order by versionindex desc", DocID);
                }
                if (pdmvault == "NCSE_PDM")
                {
                    returnStr = string.Format("select top 1  VersionIndex from obj10140  as o10140 where o10140.SWPDMDocumentId='{0}'   order by versionindex desc", DocID);
                }
                if (pdmvault == "QCSC_PDM")
                {
                    returnStr = string.Format("select top 1  VersionIndex from obj10141  as o10141 where o10141.SWPDMDocumentId='{0}'   order by versionindex desc", DocID);
                }

            }

            else if (type == "updateStatusSql")
            {
                string Itemnumber = (string)value1;
                // The inner top 1, ordered by revision, limits the update to the newest OBJ121
                // revision whose _System_objNBS equals the item number; older revisions keep their
                // status.
                returnStr = $"update OBJ121 set fld036752=N'已完成工艺设计' where idRecord in ( select top 1 idRecord FROM OBJ121  where _System_objNBS = N'{SqlText(Itemnumber)}' order by revision desc) ";
            }

            else if (type == "queryGxName")
            {
                // These three lookups return every non-deleted row, with the name or description
                // aliased as GxName, GxEquipment or GxMould. Those are the column names
                // CheckGxModel filters on.
                returnStr = "select fld025125 as GxName ,* from obj113 where  deleted=0 ";
            }
            else if (type == "queryGxEquipment")
            {
                    returnStr = "select _System_ObjDescription as GxEquipment, * from obj112 where  deleted=0";
            }

            else if (type == "queryGxMould")
            {
                    returnStr = "select _System_ObjDescription as GxMould , * from obj115 where   deleted=0";
            }
            else if (type == "queryExistGX")
            {
                // This query and UpdateExistGX both take the parent record as the newest row of
                // parentTable for the document id. They match ConfigurationData rows on that
                // record's guid, on version ver and on isDeleted = 0.
                int DocID = (int)value1;
                int ver = (int)value2;
                // The parent record is the drawing's newest one, as insertSql writes it.
                returnStr = $"SELECT *  FROM ConfigurationData  where ParentGuid IN(select top 1  recordguid from {parentTable}    where SWPDMDocumentId = '{DocID}' order by versionindex desc) AND ParentVersion = {ver} and isDeleted = 0  ";
            }
            else if (type == "UpdateExistGX")
            {
                int DocID = (int)value1;
                int ver = (int)value2;
                returnStr = $" update ConfigurationData set isDeleted=1  where ParentGuid IN (select top 1  recordguid from {parentTable}    where SWPDMDocumentId = '{DocID}' order by versionindex desc) AND ParentVersion = {ver} and isDeleted = 0  ";
            }
            else if (type == "InsertRef")
            {
                int DocID = (int)value1;
                string Itemnumber = (string)value2;
                // Inserts a single row through a SELECT of scalar subqueries. The parent is the
                // drawing's newest non-deleted OBJ135 record, the receiver is the newest
                // non-deleted obj121 record with the item number, and the folder is object 121's
                // file-structure entry with the fixed name. A subquery that finds no row yields
                // NULL for its column.
                returnStr = $"INSERT INTO  [FilesReferences]  ([ParentObjectID]  ,[ParentRecordGuid]  ,[FileGuid]  ,[ReceiverObjID]  ,[ReceiverRecordID]  ,[ParentFolderId])     SELECT    '135' AS ParentObjectID  ,(SELECT TOP 1  RecordGuid FROM OBJ135 WHERE  SWPDMDocumentId = '{DocID}' AND deleted = 0   ORDER BY VersionIndex DESC ) AS [ParentRecordGuid]  , '' as  [FileGuid]  , '121' as [ReceiverObjID]  ,(select top 1 idRecord from obj121 where _System_objNBS = '{SqlText(Itemnumber)}' and deleted = '0' order by VersionIndex desc) as [ReceiverRecordID]  ,(SELECT top 1 FileStructureId FROM [GARVILIA_PLM].[dbo].[ObjectsFileStructure] where ObjectId = 121  and FileStructureName = N'工艺文件') as   [ParentFolderId]";
            }
            else if (type == "CountRef")
            {
                int DocID = (int)value1;
                string Itemnumber = (string)value2;
                // Uses the same parent and receiver lookups as InsertRef, so a row written by
                // InsertRef is found here on the next run.
                returnStr = $"SELECT * FROM FilesReferences WHERE [ParentRecordGuid] in (SELECT TOP 1  RecordGuid FROM OBJ135 WHERE  SWPDMDocumentId ='{DocID}' AND deleted = 0   ORDER BY VersionIndex DESC )    and[ReceiverRecordID] in (select top 1 idRecord from obj121 where _System_objNBS = '{SqlText(Itemnumber)}' and  deleted = '0' order by VersionIndex desc)";
            }
            return returnStr;
        }
        /// <summary>
        /// Handles only insertSql; any other type returns an empty string. The three vault branches
        /// differ in the parent table, in the names of the last seven target columns and, in the
        /// last branch, in ParentSwFileType being -1 instead of 1.
        /// </summary>
        public string GetSqlStr(string type,int i, int ver, int DocID, GarviliaXmlGXDataModel m,string BOMGuid)
        {
            string returnStr = "";

            // Marker is this 1-based sequence padded to three digits with leading zeros: i = 0
            // gives 001 and i = 9 gives 010.
            int seq = i + 1;


            if (type == "insertSql")
            {
                if (pdmvault == "GARVILIA_PDM")
                {
                    // INSERT ... SELECT of constants and scalar subqueries. ChildGuid and
                    // PartNumber come from the newest non-deleted obj113 row whose name equals
                    // GxName. Equipment and mould guids come from obj112 and obj115 by
                    // description, and content, hours and remark are stored as text.
                    returnStr =
                        "insert into ConfigurationData" +
                        "(ParentGuid, ChildGuid, ChildObjID, ConfigId, childVersion, ParentVersion, isDeleted, ChildConfigID, CreatedUserID, ModifiedUserID," +
                        "CreatedDate, ModifiedDate, Quantity, Revision, Marker, Type, OrderIndex, PartNumber, Folder, ParentObjectID, ChildSwFileType, ParentSwFileType," +
                        "isSuppressed, isAddedFromSW, QtyManual, SwConfiguration, inContext, bKeepQuantityInSync, BOMGuid, IsPDMReference, fld025726, fld025727, fld025727_Rec, " +
                        "fld025728, fld025728_Rec, fld025729, fld025730) " +
                        " select " +
                        $" (select top 1  recordguid from obj135  as o135 where o135.SWPDMDocumentId = '{DocID}'  order by versionindex desc) as ParentGuid" +
                        $",(select top 1  recordguid from obj113 as o113 where o113.fld025125 = N'{SqlText(m.GxName)}'  and o113.deleted = '0' order by VersionIndex desc) as ChildGuid " +
                        $", '113' as ChildObjID ,'5' as ConfigId ,-1 as childVersion, {ver} as ParentVersion , 0 as isDeleted,0 as ChildConfigID,2 as CreatedUserID,2 as ModifiedUserID," +
                        "GETDATE() as CreatedDate, GETDATE() as ModifiedDate,1 as Quantity,'0' as Revision," +
                        $"  '{seq.ToString().PadLeft(3, '0')}' as Marker,  N'正常' as Type, " +
                        $"  {i} as OrderIndex," +
                        $"  (select top 1  _System_objNBS from obj113 as o113 where o113.fld025125 = N'{SqlText(m.GxName)}'  and o113.deleted = '0' order by VersionIndex desc) as PartNumber," +
                        $"  N'98-基础知识库\\01-工艺资源库\\03.标准工序' as Folder,   " +
                        $" 135 as ParentObjectID,0 as ChildSwFileType,1 as ParentSwFileType,0 as isSuppressed," +
                        $"  1 as isAddedFromSW,  1 as QtyManual,'' as SwConfiguration,0 as inContext,1 as bKeepQuantityInSync,'{BOMGuid}' as BOMGuid,0 as IsPDMReference, " +
                        $" N'{SqlText(m.GxContent)}' as fld025726,  112 as fld025727 ,  " +
                        $" (select RecordGuid from obj112 where _System_ObjDescription = N'{SqlText(m.GxEquipment)}' and deleted = 0) as fld025727_Rec," +
                        $"  115 as fld025728," +
                        $"  (select RecordGuid from obj115 where _System_ObjDescription = N'{SqlText(m.GxMould)}' and deleted = 0) as fld025728_Rec," +
                        $"	N'{SqlText(m.GxHour)}' as fld025729,	N'{SqlText(m.GxRemark)}' as fld025730";
                }
                //need turn to obj10140
                if (pdmvault == "NCSE_PDM")
                {
                    // Same values in the same order as the first branch; only the parent table and
                    // the last seven target column names differ. INSERT ... SELECT fills columns
                    // by position, so the SELECT aliases do not need to match the target names.
                    returnStr =
                        "insert into ConfigurationData" +
                        "(ParentGuid, ChildGuid, ChildObjID, ConfigId, childVersion, ParentVersion, isDeleted, ChildConfigID, CreatedUserID, ModifiedUserID," +
                        "CreatedDate, ModifiedDate, Quantity, Revision, Marker, Type, OrderIndex, PartNumber, Folder, ParentObjectID, ChildSwFileType, ParentSwFileType," +
                        "isSuppressed, isAddedFromSW, QtyManual, SwConfiguration, inContext, bKeepQuantityInSync, BOMGuid, IsPDMReference, fld025732, fld025733, fld025733_Rec, " +
                        "fld025734, fld025734_Rec, fld025735, fld025736) " +
                        " select " +
                        $" (select top 1  recordguid from obj10140  as o135 where o135.SWPDMDocumentId = '{DocID}'   order by versionindex desc) as ParentGuid" +
                        $",(select top 1  recordguid from obj113 as o113 where o113.fld025125 = N'{SqlText(m.GxName)}'  and o113.deleted = '0' order by VersionIndex desc) as ChildGuid " +
                        $", '113' as ChildObjID ,'5' as ConfigId ,-1 as childVersion, {ver} as ParentVersion , 0 as isDeleted,0 as ChildConfigID,2 as CreatedUserID,2 as ModifiedUserID," +
                        "GETDATE() as CreatedDate, GETDATE() as ModifiedDate,1 as Quantity,'0' as Revision," +
                        $"  '{seq.ToString().PadLeft(3, '0')}' as Marker,  N'正常' as Type, " +
                        $"  {i} as OrderIndex," +
                        $"  (select top 1  _System_objNBS from obj113 as o113 where o113.fld025125 = N'{SqlText(m.GxName)}'  and o113.deleted = '0' order by VersionIndex desc) as PartNumber," +
                        $"  N'98-基础知识库\\01-工艺资源库\\03.标准工序' as Folder,   " +
                        $" 135 as ParentObjectID,0 as ChildSwFileType,1 as ParentSwFileType,0 as isSuppressed," +
                        $"  1 as isAddedFromSW,  1 as QtyManual,'' as SwConfiguration,0 as inContext,1 as bKeepQuantityInSync,'{BOMGuid}' as BOMGuid,0 as IsPDMReference, " +
                        $" N'{SqlText(m.GxContent)}' as fld025726,  112 as fld025727 ,  " +
                        $" (select RecordGuid from obj112 where _System_ObjDescription = N'{SqlText(m.GxEquipment)}' and deleted = 0) as fld025727_Rec," +
                        $"  115 as fld025728," +
                        $"  (select RecordGuid from obj115 where _System_ObjDescription = N'{SqlText(m.GxMould)}' and deleted = 0) as fld025728_Rec," +
                        $"	N'{SqlText(m.GxHour)}' as fld025729,	N'{SqlText(m.GxRemark)}' as fld025730";
                }
                //need turn to obj10141
                if (pdmvault == "QCSC_PDM")
                {
                    // Like the other branches except for the parent table, the last seven target
                    // column names and ParentSwFileType, which is -1 here.
                    returnStr =
                        "insert into ConfigurationData"+
                        "(ParentGuid, ChildGuid, ChildObjID, ConfigId, childVersion, ParentVersion, isDeleted, ChildConfigID, CreatedUserID, ModifiedUserID, "+
                        "CreatedDate, ModifiedDate, Quantity, Revision, Marker, Type, OrderIndex, PartNumber, Folder, ParentObjectID, ChildSwFileType, ParentSwFileType, "+
                        "isSuppressed, isAddedFromSW, QtyManual, SwConfiguration, inContext, bKeepQuantityInSync, BOMGuid, IsPDMReference, fld025738, fld025739, fld025739_Rec, "+
                        "fld025740, fld025740_Rec, fld025741, fld025742) " +
                        " select " +
                        $" (select top 1  recordguid from obj10141  as o135 where o135.SWPDMDocumentId = '{DocID}'  order by versionindex desc) as ParentGuid" +
                        $",(select top 1  recordguid from obj113 as o113 where o113.fld025125 = N'{SqlText(m.GxName)}'  and o113.deleted = '0' order by VersionIndex desc) as ChildGuid " +
                        $", '113' as ChildObjID ,'5' as ConfigId ,-1 as childVersion, {ver} as ParentVersion , 0 as isDeleted,0 as ChildConfigID,2 as CreatedUserID,2 as ModifiedUserID," +
                        "GETDATE() as CreatedDate, GETDATE() as ModifiedDate,1 as Quantity,'0' as Revision," +
                        $"  '{seq.ToString().PadLeft(3, '0')}' as Marker,  N'正常' as Type, " +
                        $"  {i} as OrderIndex," +
                        $"  (select top 1  _System_objNBS from obj113 as o113 where o113.fld025125 = N'{SqlText(m.GxName)}'  and o113.deleted = '0' order by VersionIndex desc) as PartNumber," +
                        $"  N'98-基础知识库\\01-工艺资源库\\03.标准工序' as Folder,   " +
                        $" 135 as ParentObjectID,0 as ChildSwFileType,-1 as ParentSwFileType,0 as isSuppressed," +
                        $"  1 as isAddedFromSW,  1 as QtyManual,'' as SwConfiguration,0 as inContext,1 as bKeepQuantityInSync,'{BOMGuid}' as BOMGuid,0 as IsPDMReference, " +
                        $" N'{SqlText(m.GxContent)}' as fld025726,  112 as fld025727 ,  " +
                        $" (select RecordGuid from obj112 where _System_ObjDescription = N'{SqlText(m.GxEquipment)}' and deleted = 0) as fld025727_Rec," +
                        $"  115 as fld025728," +
                        $"  (select RecordGuid from obj115 where _System_ObjDescription = N'{SqlText(m.GxMould)}' and deleted = 0) as fld025728_Rec," +
                        $"	N'{SqlText(m.GxHour)}' as fld025729,	N'{SqlText(m.GxRemark)}' as fld025730";
                }
            }

            return returnStr;
        }

        /// <summary>
        /// 检查工序是否存在
        /// </summary>
        /// <param name="models">对象</param>
        /// <param name="returnMsg">返回检查信息</param>
        /// <returns></returns>
        public bool CheckGxModel(List<GarviliaXmlGXDataModel> models, ref string returnMsg)
        {

            // Loads the three lookup lists once and checks every step against them in memory. A
            // step with a blank name is skipped, along with its equipment and mould. Returns true
            // only when nothing is missing. A null or empty list gives false with an empty
            // returnMsg.
            Log2.I("CheckGxModel()");
            returnMsg = "";
            bool returnBool = false;
            string returnGxNameMsg = "";
            string returnGxEquipmentMsg = "";
            string returnGxMouldMsg = "";

            try
            {
                if (models != null && models.Count > 0)
                {
                    Log2.I(string.Format("CheckGxModel.models.count is {0}",models.Count));

                    using (Db2 db2 = ManageDb.open())
                    {
                        string queryGxName = GetSqlStr("queryGxName", null);
                        DataTable dtGxName = db2.query(queryGxName);
                        Log2.I(string.Format("DataTable dtGxName Row count  {0}",dtGxName.Rows.Count));

                        string queryGxEquipment = GetSqlStr("queryGxEquipment", null);
                        DataTable dtGxEquipment = db2.query(queryGxEquipment);
                        Log2.I(string.Format("DataTable dtGxEquipment Row count  {0}",dtGxEquipment.Rows.Count));

                        string queryGxMould = GetSqlStr("queryGxMould", null);
                        DataTable dtGxMould = db2.query(queryGxMould);
                        Log2.I(string.Format("DataTable dtGxMould Row count  {0}",dtGxMould.Rows.Count));

                        foreach (GarviliaXmlGXDataModel dblXml in models)
                        {
                            if (dblXml.GxName != null && dblXml.GxName.Trim() != "")
                            {
                                // SqlText doubles quotes, so a name containing ' still forms a
                                // valid filter expression. Missing step names are joined with ';'
                                // and missing equipment and mould names with ','. A missing name
                                // used by two steps is listed twice.
                                DataRow[] drsGxName = dtGxName.Select("GxName = '" + SqlText(dblXml.GxName) + "'");
                                if (drsGxName.Length == 0)
                                    returnGxNameMsg = returnGxNameMsg + dblXml.GxName + ";";

                                if (dblXml.GxEquipment != null && dblXml.GxEquipment.Trim() != "")
                                {
                                    DataRow[] drsGxEquipment = dtGxEquipment.Select("GxEquipment = '" + SqlText(dblXml.GxEquipment) + "'");
                                    if (drsGxEquipment.Length == 0)
                                        returnGxEquipmentMsg = returnGxEquipmentMsg + dblXml.GxEquipment + ",";
                                }

                                if (dblXml.GxMould != null && dblXml.GxMould.Trim() != "")
                                {
                                    DataRow[] drsGxMould = dtGxMould.Select("GxMould = '" + SqlText(dblXml.GxMould) + "'");
                                    if (drsGxMould.Length == 0)
                                        returnGxMouldMsg = returnGxMouldMsg + dblXml.GxMould + ",";
                                }
                            }
                        }

                        // Example: a step A whose type is unknown, plus a step B whose type is
                        // known but whose equipment E is unknown, give two lines: the missing-type
                        // line ending in A; and the missing-equipment line ending in E,.
                        if (returnGxNameMsg != "")
                        {
                            returnMsg = returnMsg + "Manage缺少以下名称的工序类型：" + returnGxNameMsg + " \r\n";
                        }
                        if (returnGxEquipmentMsg != "")
                        {
                            returnMsg = returnMsg + "Manage缺少以下名称的设备：" + returnGxEquipmentMsg + " \r\n";
                        }
                        if (returnGxMouldMsg != "")
                        {
                            returnMsg = returnMsg + "Manage缺少以下名称的模具：" + returnGxMouldMsg + " \r\n";
                        }



                        if (returnMsg == "")
                        {
                            returnBool = true;
                        }
                        else
                        {
                            Log2.I("CheckGxModel returnMsg:" + returnMsg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log2.E(ex);
            }
            Log2.I(string.Format("CheckGxModel status is {0}" ,returnBool));
            return returnBool;
        }

        /// <summary>
        /// 取数据卡属性的值
        /// </summary>
        /// <param name="QueryName">数据卡属性名称</param>
        /// <param name="CaxaFileName">文件路径</param>
        /// <returns></returns>
        public string GetPdmCardValue(IApi2 api, string CaxaFileName, string QueryName= "plm_条目号")
        {
            string qvalue = "";
            int querycardfolderid = 0;
            int querycardfileid = 0;


            // Reads the whole card of the file at CaxaFileName. A vault error is not caught here;
            // it reaches the caller, which in UpdatePdmCard is the outer catch.
            Dictionary<string, string> returnCardData = new Dictionary<string, string>();
            querycardfileid = api.GetFileIdByPath(CaxaFileName, out querycardfolderid);
            returnCardData = api.GetCardData(querycardfileid, querycardfolderid, "");
            
            if (returnCardData.Count > 0)
            {
                string v = "";
                foreach (KeyValuePair<string, string> att in returnCardData)
                {
                    if (att.Key == QueryName)
                    {
                        v = att.Value;
                        break;
                    }
                }

                // A missing key, an empty card and a whitespace-only value all leave qvalue empty.
                // An empty result is what UpdatePdmCard checks for.
                if (v.Trim() != "")
                    qvalue = v;
            }
            Log2.I("取数据卡属性:" + QueryName + "，的值为：" + qvalue);
            return qvalue;
        }


        /// <summary>
        ///查询是否存在工序
        /// </summary>
        /// <param name="docid">文件id</param>
        /// <param name="ver">文件版本</param>
        /// <returns></returns>
        public bool ExistGX(string docid,int ver)
        {
            // Returns true when the drawing version already has live step rows in
            // ConfigurationData. A non-numeric docid, or any database error, is logged and gives
            // false.
            bool existing = false;
            DataTable dtone = new DataTable();
            try
            {
                string verifysqlstr = "";
                verifysqlstr = GetSqlStr("queryExistGX", Convert.ToInt32(docid),ver);

                // Calls init itself, so it can be used without UpdatePdmCard having run first.
                ManageDb.init(server, user, pwd, dbname, null);
                using (Db2 db2 = ManageDb.open())
                {
                    dtone = db2.query(verifysqlstr);
                    if (dtone.Rows.Count > 0)
                    {
                        existing = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log2.E(ex);
            }
            return existing;
        }


        public string GetFileCurrentState(string filepath)
        {
            int fileid = 0;
            string pdmCurrentState = "";
            // Loads and initialises its own API instance on each call. Nothing is caught here, so
            // a missing API assembly or a failing vault call throws to the caller.
            IApi2 api = Loader.LoadInstance<IApi2>(Path.Combine(INIUtil.AssemblyDirectory, BelroVanDir, "ALNEVIA.PDM.dll"),
                    "ALNEVIA.PDM.Api2", false);
            Log2.I($"api.Init(pdmvault, pdmuid, pdmpwd)" + pdmvault + "," + pdmuid);
            api.Init(pdmvault, pdmuid, pdmpwd);

            fileid = api.GetFileIdByPath(filepath, out _);

            Dictionary<string, object> returnData = new Dictionary<string, object>();

            returnData = api.GetFileInfo(fileid);

            // Takes the value under the CurrentState key, cast to string; if the key is absent, an
            // empty string is returned.
            foreach (KeyValuePair<string, object> att in returnData)
            {
                if (att.Key.Equals("CurrentState"))
                {
                    pdmCurrentState = (string)att.Value;
                }
            }
            return pdmCurrentState;
        }

        /// <summary>
        ///查询零件的保存目录
        /// </summary>
        /// <param name="CaxaFileName">夹具卡caxa文件名</param>
        /// <returns></returns>
        public string GetDescDir(string CaxaFileName)
        {
            string returndir = "";
            try { 
            // Picks a vault folder from the third underscore-separated part of the file name,
            // upper-cased. A name with fewer than three parts, or a part not in the table, gives
            // an empty string. Example: p_q_key_1 looks up KEY.
            CaxaFileName=Path.GetFileName(CaxaFileName);
            // Split keeps empty parts, so a__b splits into a, an empty part and b, and b becomes
            // the key.
            string[] array = CaxaFileName.Split('_');
            string queryname ="";
            if (array.Length > 2)
            {
                queryname = array[2].ToUpper();
                Log2.I("queryname="+queryname);
            }

            // The in-memory table maps each key to a folder path. Select returns the matching row,
            // whose column 1 holds the path. Any exception in this method is swallowed and gives
            // an empty string.
            DataTable returnTable = new DataTable();
            returnTable.Columns.Add("field", typeof(string));
            returnTable.Columns.Add("value", typeof(string));
            //添加对应的文件夹名称
            returnTable.Rows.Add("GARVILIA", "GARVILIA_板块\\02_零件库\\02_工艺数据");
            returnTable.Rows.Add("DCCC", "DCCC_大连中集\\02_零件库\\02_工艺数据");
            returnTable.Rows.Add("DLEM", "DLEM_东莞中集\\02_零件库\\02_工艺数据");
            returnTable.Rows.Add("NCLE", "NCLE_宁波中集\\02_零件库\\02_工艺数据");
            returnTable.Rows.Add("QDCM", "QDCM_青岛中集\\02_零件库\\02_工艺数据");
            returnTable.Rows.Add("SCBC", "SCBC_中集宝伟\\02_零件库\\02_工艺数据");
            returnTable.Rows.Add("SYLE", "SYLE_中集洋山\\02_零件库\\02_工艺数据");
            returnTable.Rows.Add("TCMC", "TCMC_太仓标箱\\02_零件库\\02_工艺数据");
            returnTable.Rows.Add("TJCC", "TJCC_天津中集\\02_零件库\\02_工艺数据");
            returnTable.Rows.Add("YRYC", "YRYC_扬州润扬\\02_零件库\\02_工艺数据");
            returnTable.Rows.Add("ZCMC", "ZCMC_漳州中集\\02_零件库\\02_工艺数据");
            returnTable.Rows.Add("XCMC", "XCMC_新会中集\\02_零件库\\02_工艺数据");
            //根据内外专供去表里找数据并返回
            DataRow[] dr1 = returnTable.Select("field = '"+queryname+"'");
            Log2.I($"dr1.Length={dr1.Length}");
            if (dr1.Length == 0)
                returndir = "";
            else
                returndir = dr1[0][1].ToString();

                Log2.I("return value = "+ returndir);
            }
            catch (Exception)
            {
            }
            return returndir;
        }

        /// <summary>
        /// Extracts the drawing's process XML through the interop assembly, loaded by reflection
        /// from the BelroVanDir folder. Returns "" when the assembly, the type or the call fails.
        /// </summary>
        public string GetCaxaXmlStr(string caxafilepath)
        {
            string returnstr = "";
            try
            {
                // LoadFile needs an absolute path, built here from the executable's directory and
                // BelroVanDir.
                Assembly n_Assembly = Assembly.LoadFile(Path.Combine(INIUtil.AssemblyDirectory, BelroVanDir, "Interop.DraftCappInfoLib.dll"));
                foreach (Type _Type in n_Assembly.GetExportedTypes())
                {
                    // Only the exported type named CappInfoClass is used. If no such type exists,
                    // the loop ends and an empty string is returned.
                    if (_Type.Name == "CappInfoClass")
                    {
                        ConstructorInfo MyConstructorInfo = _Type.GetConstructor(Type.EmptyTypes);
                        object MyObject = MyConstructorInfo.Invoke(new object[0]);
                        object s = "";
                        bool b = false;
                        MethodInfo MyMethodInfo = _Type.GetMethod("InfoToXmlString");
                        // InfoToXmlString returns its results through by-reference parameters.
                        // Reflection writes the new values back into this array, so after Invoke
                        // element 1 holds the XML and element 2 the success flag.
                        Object[] myMethodInfoParams = { caxafilepath, s, b };// 方法的传入参数
                        try
                        {
                            MyMethodInfo.Invoke(MyObject, myMethodInfoParams);
                            // b is only logged; the XML string is returned even when the flag is
                            // false.
                            b = (bool)myMethodInfoParams[2];
                            returnstr = (string)myMethodInfoParams[1];
                            Log2.I($"get xml return = {b}");
                        }
                        finally
                        {
                            //使用反射调用对应类下的方法
                            MethodInfo MyMethodInfo2 = _Type.GetMethod("CloseFile");
                            // The drawing is closed after the XML is read, also when the read
                            // throws.
                            Object[] myMethodInfoParams2 = { };// 方法的传入参数
                            MyMethodInfo2.Invoke(MyObject, myMethodInfoParams2);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches any failure to load the assembly, create the object or invoke either
                // method; reflection wraps exceptions thrown by the invoked method in
                // TargetInvocationException. Every such failure returns an empty string.
                Log2.E(ex);
            }
            return returnstr;
        }
    }
}
