using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace BELROVAN
{
    /// <summary>
    /// Most members here key on a file id, so a path must first go through GetFileIdByPath. The
    /// folder id it hands back is what GetCardData needs alongside that id. SetPDMVar instead takes
    /// a file name and defaults its configuration to "@".
    /// </summary>
    public interface IApi2
    {
        //初始化PDM API  
        //vaultName(PDM中的库名)，uid（登入PDM的用户名，为空则默认是当前窗口的登入用户），pwd（登入PDM的密码，为空则默认是当前窗口的登入用户密码）
        IApi2 Init(string vaultName,string uid,string pwd);
        /// <summary>
        /// 通过文件路径获得文件ID
        /// </summary>
        int GetFileIdByPath(string filePath, out int folderId);
        /// <summary>
        /// 通过文件ID获得文件路径
        /// </summary>
        string GetFilePathById(int fileId);
        /// <summary>
        /// 获得文件信息
        /// </summary>
        Dictionary<string, object> GetFileInfo(int fileId);

        /// <summary>
        /// 获得库列表
        /// </summary>
        List<string> GetVaultList();
        /// <summary>
        /// 获得该文件的配置列表
        /// </summary>
        string[] GetConfigurations(int fileId);
        /// <summary>
        /// 获得文件属性值
        /// </summary>
        Dictionary<string, string> GetCardData(int fileId, int folderId, string configuration);

        /// <summary>
        /// 设置文件属性值
        /// </summary>
        void SetCardData(int fileId,  string configuration, Dictionary<string, object> data,bool bOnlyIfPartOfCard = false);
        /// <summary>
        /// 检出文件
        /// </summary>
        bool CheckOut(int fileId);
        /// <summary>
        /// 检入文件
        /// </summary>
        bool CheckIn(int fileId);
        /// <summary>
        /// 返回文件是否被检出
        /// </summary>
        bool IsLocked(int fileId);
        /// <summary>
        /// 获得IEdmfile5对象
        /// </summary>
        object GetFile(int fileId);
        /// <summary>
        /// 得到BOM数据
        /// </summary>
        DataTable GetBomData(int fileId, string configuration, string layoutName);

        /// <summary>
        /// 查找文件,1.使用或条件连接的版本
        /// </summary>
        /// <param name="variableConditions">查询条件,对应文件属性</param>
        /// <param name="startFolder">起始文件夹，为""时默认是库跟目录</param>
        /// <param name="recursive">是否包含文件夹的子目录,默认为是</param>
        /// <param name="state">检出标志，无论检出与否，state=null</param>
        List<ParamV1> FindFiles1(List<ParamV1> variableConditions, string startFolder, bool recursive = true, string state  = null);

        /// <summary>
        ///  查找文件,使用AND条件连接的版本
        /// </summary>
        /// <param name="variableConditions">查询条件,对应文件属性</param>
        /// <param name="startFolder">起始文件夹，为""时默认是库跟目录</param>
        /// <param name="recursive">是否包含文件夹的子目录,默认为是</param>
        /// <param name="state">检出标志，无论检出与否，state=null</param>
        /// <param name="fileName">文件名</param>
        List<ParamV1> FindFiles2(List<ParamV1> variableConditions, string startFolder = "", bool recursive = true, string state = null, string fileName = "");


        /// 功能：	将一个	文件从PDM上拷贝到本地。
        /// 参数：	源文件绝对路径（PDM	本地的文件路径名）,目地文件绝对路径（PDM中存放文件路径）
        /// 返回值：成功返回true,失败返回false.
        bool AddPDMFile(string _SrcFile, string _DesFile);

        /// <summary>
        /// 添加关联------只是不存在时添加，存在则更新该文件的下一级关联文件数量及是否在BOM中显示
        /// </summary>
        void AddReference2(string partpath, string path, int qty = 1, bool inBom = false);

        /// <summary>
        /// 向pdm中写入属性（工艺PLMCode，PLMChange进入工序卡后，PLMConfigType（用于自动生成工序编码），PLMDrawingLetter）
        /// </summary>
        void SetPDMVar(string FileName, Dictionary<string, object> data, string cfg = "@");

        /// <summary>
        /// Takes a file path rather than an id, unlike most members of this interface.
        /// </summary>
        string GetFolderPath(string filepath);

        /// <summary>
        /// Takes no argument, so the root it returns follows the vault chosen in Init.
        /// </summary>
        string GetRootFolderPath();

        /// <summary>
        /// Takes a path but returns ids. Each one has to go through GetFilePathById before it can
        /// be passed to the path-based members.
        /// </summary>
        List<int> GetReferenceList(string filepath);

        /// <summary>
        /// Both arguments are paths, in the same form AddReference2 takes, with the parent first
        /// and the child second.
        /// </summary>
        bool FileinReference(string mainfilepath, string subfilepath);
    }
}
