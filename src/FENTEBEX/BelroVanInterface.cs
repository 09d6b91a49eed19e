using FENTEBEX;
using BELROVAN;
using MSSQL.SqlHelper;
using System.Data.SqlClient;

namespace FENTEBEX
{
    #region ICAPPInfo CAPP接口类

    /// <summary>;
    /// CAPP接口类;
    /// 将工艺文件转换成文本文件或将模板信息转换成xml文件;
    /// 用本接口可获得工艺文件指定内容并自动生成文本文件或xml文件;
    /// 用本接口可以选择工艺模板的第一屏公共单据配置信息;
    /// 使用CAPP类接口时,首先应获得ICAPPInfo接口;
    /// </summary>;
    public interface ICAPPInfo
    {
        /// <summary>;
        /// 功能：获得工艺文件中指定.azl之间的信息，写入TXT文件;
        /// 参数：CappFileName 工艺文件绝对路径名，TxtFileName 输出TXT文件绝对路径名;
        /// 返回值：操作是否成功；;
        /// </summary>;
        bool GetCappInfoToTxt(string CappFileName, string TxtFileName);

        /// <summary>;
        /// 功能：选择工艺模板的第一屏公共单据配置信息;
        /// 参数：CommonAtt返回工艺第一屏公共单据信息，CappFileName输入工艺文件绝对路径名;
        /// 返回值：操作是否成功;
        /// </summary>;
        bool GetCardCommonAttrib(string CappFileName, out string CommonAtt);
    }

    #endregion;

    /// <summary>
    /// CAPP转换xml格式接口类。
    /// 本接口可以完成指定工艺模板格式信息转换成Xml格式信息的功能。
    /// 使用本接口可以完成新旧系统工艺模板的转换
    /// </summary>
    public interface ICAPPXmlInfo : ICAPPInfo
    {
        /// <summary>
        /// 功能：获得工艺文件中指定.azl之间的信息，写入TXT文件
        /// 使用ICAPPInfo接口
        /// </summary>
        new bool GetCappInfoToTxt(string CappFileName, string TxtFileName);
        /// <summary>
        /// 功能：选择工艺模板的第一屏公共单据配置信息。
        /// 使用ICAPPInfo接口
        /// </summary>
        new bool GetCardCommonAttrib(string CappFileName, out string CommonAtt);

        /// <summary>
        /// 功能：获得工艺文件够工艺表格中公共属性部分信息并以Xml格式输出。
        /// 参数：CappFileName 工艺文件绝对路径。
        /// </summary>
        object GetXmlCommonAtt(string CappFileName);

        /// <summary>
        /// 功能：获得工艺文件中指定工艺表格中的所有信息并内存中组成Xml格式输出。
        /// 参数：CappFileName 工艺文件绝对路径。
        /// </summary>
        object InfoToXmlMemory(string CappFileName);

        /// <summary>
        /// 功能：获得工艺文件中指定工艺表格中的需要的信息并输出到devPara.xml文件中。
        /// 参数：CappFileName 工艺文件绝对路径，iCardMask 输出表格类型(1,2,3)，xmlFileName 输出xml文件绝对路径名
        /// 说明：导出类型说明，(1,字段无名称格式)，(2,字段名称)，(3,包含英文字段名称)
        /// </summary>
        bool InfoToXmlFile(string CappFileName, int iCardMask, string xmlFileName);

        /// <summary>
        /// 功能：获得工艺文件中工艺表格中的所有信息并输出成Excel格式文件。
        /// 参数：CappFileName 工艺文件绝对路径.TxtFileName 输出文件绝对路径
        /// 说明：输出结果写在与工艺文件相同目录下的名称为"工艺文件名称+xls"的Excel文件中。其中操作生成工序卡在第一个工作表中，工步卡在第二个工作表中。
        /// 且生成Excel文件形式的全部是原系统的工艺文件，不是新系统的工艺文件。
        /// </summary>
        bool InfoToTxtFile(string CappFileName, string TxtFileName);

        /// <summary>
        /// 功能：向空白工艺卡文件中写入字段内容。
        /// 参数：CardName  空白工艺卡绝对路径名。
        /// ColInfo 写入的一行或多行的字段内容字符串，个字段之间用"^V"符号相连，如有多行字符串，在内存中用"^R^R"符号连接的，
        /// RowNum  需要增加的行数。默认是0.表示字段内容写入与文件中相同的行
        /// </summary>
        bool WriteTxtInfoToCard(string CardName, string ColInfo, int RowNum);

        /// <summary>
        /// 功能：工艺卡中插入图象对象，在指定位置插入指定图形文件，工艺卡中单元格大小自动调整适应图形。
        /// 参数：1.图形文件路径名，2.工艺卡文件路径名，3.栏位名，4.行号，5.选择位置：0：左对齐，1：左边框对齐，2：右边框对齐：3：右对齐
        /// 6.是否填满框 true:填满单元格（去掉空白边界 ，无论图形填充部分还是非填充部分自动伸长充满单元格）
        /// </summary>
        bool WriteImgToCard(string ImgFilePath, string CardName, string ColumnName, int RowNum, byte AlignMode, int bFillInMode);


        /// <summary>
        /// 功能：打开一个cxp格式工艺文件
        /// 参数：i_bsFilePath:文件路径,i_bsPassWord:文件密码如果不需要则为空
        /// 使用说明：调用后需调用CloseFile保存；
        /// </summary>
        void OpenFile(string i_bsFilePath, string i_bsPassWord);

        /// <summary>
        /// 功能：关闭已打开的cxp格式工艺文件
        /// </summary>
        void CloseFile();

        /// <summary>
        /// 功能：保存xml文件信息到工艺文件中
        /// 参数：i_bsPath:工艺文件路径，i_bsXMLPath:xml文件路径
        /// 使用注意事项：在工艺系统标准格式(cxp格式)文件已打开状态下使用
        /// </summary>
        void SaveXmlInfo(string i_bsPath, string i_bsXMLPath);

        /// <summary>
        /// 功能：把当前打开的工艺文件保存到由bsOutFilePath确定的文件中去并自动打开，同时保存到数据库中
        /// 参数：i_bsOutFilePath:要输出的文件全路径 i_bsCxpPath:CXP模板文件全路径  i_bsReguXmlPath:规则文件全路径
        /// </summary>
        void SaveDBFile(string i_bsOutFilePath, string i_bsCxpPath, string i_bsReguXmlPath);

        /// <summary>
        /// 功能：获取CXP文件的模板集信息
        /// 参数：strCxpFilePath  CXP文件的绝对路径名，strTemplateSetName  模板集名称
        /// </summary>
        void GetTemplateSetNameForCxpFile(string strCxpFilePath, out string strTemplateSetName);

        /// <summary>
        /// 功能：将一份机械工艺KEF文件按给定的拆分对象名称拆分成机械CAPP文件
        /// 参数：i_bsInFilePath 机械工艺KEF文件全路径,i_bsSplitInfo 拆分对象名称的集合,i_bsCXPOutFilePath 输出CAPP文件全路径列表集合
        /// 返回值：逻辑执行结果，0 成功，1 失败
        /// </summary>
        bool SplitCAPPFile(string i_bsInFilePath, string i_bsSplitInfo, string i_bsCXPOutFilePath);

        /// <summary>
        /// 功能：数据操作完成时，应调用本方法，清空工序卡和工步卡信息
        /// </summary>
        void PurgeCxpFile();

        /// <summary>
        /// 功能：获得工艺文件中指定工艺表格中的所有信息并内存中组成Xml格式字符串输出。
        /// 参数：CappFileName 工艺文件绝对路径，xmlString 输出xml字符串，bRet 是否工艺卡加载成功
        /// </summary>
        void InfoToXmlString(string CappFileName, out string xmlString, out bool bRet);

        /// <summary>
        /// 儿水汇报程序专用，用来保存xml到cxp文件
        /// </summary>
        bool XmlFileToCxpFile(string xmlFileName, string CappFileName);

        /// <summary>
        /// 功能：获得工艺文件中指定工艺表格中的需要的信息并输出到文件中
        /// 参数：CappFileName 工艺文件绝对路径，iCardMask 输出表格类型（1，2，3），xmlFileName 输出xml文件绝对路径名
        ///        输出类型说明，(1,字段无名称格式)，(2,字段名称)，(3,包含英文字段名称)
        /// </summary>
        bool InfoToXmlFileNewFont(string CappFileName, int iCardMask, string xmlFileName);

        /// <summary>
        /// 功能：保存新字符格式的xml文件的信息到工艺文件中
        /// 参数：（1）xmlFileName待保存的xml文档名，（2）CappFileName工艺文件绝对路径。
        /// </summary>
        bool XmlFileToCxpFileNewFont(string xmlFileName, string CappFileName);


        /// <summary>
        /// 功能：根据制定工艺模板更新制定工艺文件的属性信息
        /// 参数：(1) TemplatePath:工艺模板路径,(2) CappFileName工艺文件绝对路径，（3）RelaFilePath工艺属性规则映射关系，
        /// (4) TempRelation  工艺属性规则，(5) i_CommonFlag 公共属性页标识，1为更新公共属性页，0 不更新公共属性页
        /// 返回值：当不成功时将抛出异常
        /// </summary>
        bool CappFileUpdTemplate(string TemplatePath, string CappFileName, string RelaFilePath, string TempRelation, int i_CommonFlag);


        /// <summary>
        /// 功能：获取工艺文件中的工序内容
        /// 参数：（1）CappFileName工艺文件绝对路径，（2）xmlRelationsPath保存工序信息的xml文档名
        /// </summary>
        bool GetCappFileRelations(string CappFileName, string xmlRelationsPath);

        /// <summary>
        /// 功能：将当前工艺的各个工步卡当成图片插入到当前工艺所在文件夹，合并保存供外部程序（BOP，IPMS）调用
        /// </summary>
        /// <param name="CappFileName">工艺文件全路径</param>
        /// <param name="ImagePath">保存合并图片的路径</param>
        bool TransCappFile2Image(string CappFileName, string ImagePath);


        /// <summary>
        /// 功能：获取CAPPFlowTreeWeb的工序树业务规则结果XML节点
        /// 参数：(1)  i_bsFilePath：工艺文件全路径（CXP类型）； 
        /// (2) o_bsXmlString： 用于返回结果XML字符串；
        /// 返回值：成功返回true，失败返回false
        /// </summary>
        bool GetCappFileTree(string i_bsFilePath, out string o_bsXmlString);

        /// <summary>
        /// 功能：获取CXP文件的模板集信息  使用带w（widows）字符集的函数waOpenFile函数使用
        /// 参数：strCxpFilePath  CXP文件的绝对路径名，strTemplateSetName  模板集名称
        /// </summary>
        void GetTemplateSetNameForCxpFileOpen(string strCxpFilePath, out string strTemplateSetName);

        /// <summary>
        /// 功能：获得工艺文件中指定工艺表格中的所有信息并内存中组成Xml格式字符串输出。
        /// 同时填充对应工艺模板的额外储存数据
        /// 参数：CappFileName 工艺文件绝对路径，xmlString 输出xml字符串
        /// </summary>
        bool InfoToXmlStringOpen(string CappFileName, out string xmlString);

        /// <summary>
        /// 功能：获得工艺文件中指定工艺表格中的需要的信息并输出到文件中
        /// 同时填充对应工艺模板的额外储存数据
        /// 参数：CappFileName 工艺文件绝对路径，iCardMask 输出表格类型（1，2，3），xmlFileName 输出xml文件绝对路径名
        ///        输出类型说明，(1,字段无名称格式)，(2,字段名称)，(3,包含英文字段名称)
        /// </summary>
        bool InfoToXmlFileOpen(string CappFileName, int iCardMask, string xmlFileName);

        /// <summary>
        /// 功能：获得工艺文件中指定工艺表格中的需要的信息并输出到文件中
        /// 同时填充对应工艺模板的额外储存数据
        /// 使用新字符格式（waOpenFile函数）
        /// 参数：CappFileName 工艺文件绝对路径，iCardMask 输出表格类型（1，2，3），xmlFileName 输出xml文件绝对路径名
        ///        输出类型说明，(1,字段无名称格式)，(2,字段名称)，(3,包含英文字段名称)
        /// </summary>
        bool InfoToXmlFileNewFontOpen(string CappFileName, int iCardMask, string xmlFileName);

        /// <summary>
        /// 功能：获得工艺文件中所有的工艺卡中所有信息并内存中组成Xml格式字符串输出。
        /// 同时填充对应工艺模板的额外储存数据
        /// 参数：CappFileName 工艺文件绝对路径，xmlString 输出xml字符串
        /// 使用新字符格式（waOpenFile函数）
        /// </summary>
        bool InfoToXmlStringNewFontOpen(string CappFileName, out string xmlString);

        /// <summary>
        /// 功能：获得工艺文件中指定工艺表格中的所有信息并内存中组成Xml格式字符串输出。
        /// 同时填充对应工艺模板的额外储存数据
        /// 参数：CappFileName 工艺文件绝对路径，xmlString 输出xml字符串，bRet 是否工艺卡加载成功
        /// 使用新字符格式（waOpenFile函数）
        /// </summary>
        void InfoToXmlStringNewFont(string CappFileName, out string xmlString, out bool bRet);

        /// <summary>
        /// 功能：向空白工艺卡文件中签入字段内容。
        /// 参数：CardID  工艺卡的内部ID，ColInfo 写入的一行或多行的字段内容字符串，个字段之间用"^V"符号相连，如有多行字符串，在内存中用"^R^R"符号连接的，
        ///  RowNum  需要增加的行数。默认是0.表示字段内容写入与文件中相同的行
        ///  bsVersion 工艺卡的当前版本，用于在升级时判断工艺卡是否被操作过
        /// 返回值：该操作是否成功。失败时抛出异常，异常描述工艺卡中被限制的地方。
        /// </summary>
        bool SignCardTxtByID(string CardID, string ColInfo, int RowNum, string bsVersion);

        /// <summary>
        /// 功能：向空白工艺卡工步卡中插入图象对象-根据工序卡ID签入，在指定位置插入指定图形文件，工艺卡中单元格大小自动调整适应图形。
        /// 参数：bsCardID工艺卡的内部ID，bsVersion 工艺卡当前版本，1.图形文件路径名，3.栏位名，4.行号，5.选择位置：0：左对齐，1：左边框对齐，2：右边框对齐：3：右对齐
        /// 6.是否填满框 true:填满单元格（去掉空白边界 ，无论图形填充部分还是非填充部分自动伸长充满单元格）
        /// </summary>
        bool SignCardImgByID(string CardID, string ImgFilePath, string ColumnName, int RowNum, byte AlignMode, int bFillInMode, string bsVersion);

        /// <summary>
        /// 功能：更新工艺版本
        /// 该操作用于在升级工艺卡时，扫描工艺卡（工序单工步单）会对工艺卡的版本号进行更新，从而知道该工艺卡是通过程序（非签入接口）更新过，不能进行升级操作
        /// 仅用于升级程序
        /// 参数：
        /// (1) bsNewVersion 新版本 
        /// (2) bsOldVersion 旧版本，如果旧版本与工艺卡版本信息中对应的版本不一致时，不作更新并返回失败(false)
        /// 返回值：成功时返回 true
        /// </summary>
        bool UpdateRev(string bsNewVersion, string bsOldVersion);

        /// <summary>
        /// 功能：根据输入的拆分类型将制定工艺输入接口
        /// 参数：
        /// i_nInsertType 拆分类型
        /// i_nProNum 工艺层级
        /// i_bsxmlStr 临时数据表对于的xml格式文件字符串
        /// </summary>
        void InsertOrCoverData(int i_nInsertType, string i_nProNum, string i_bsxmlStr);
    }

    /// <summary>
    /// 接口名称：摘要工艺接口
    /// 实 现 类： CAPPFlow.BelroVanInterface
    /// 接口描述：BelroVanInterface接口提供摘要卡生成功能 供PDM系统回读摘要工艺要求的属性         
    /// </summary>
    public interface BelroVanInterface
    {
        /// <summary>
        /// 功能：根据用户输入的cxp格式文件生成下列属性：
        /// CAPP生成、 怀疑重要件、 需要检测、可制造性评价、 试制文件标识、电力特种工艺打标、新工艺展开、工装性质、指导规范  
        /// 参数：一个cxp格式文件
        /// 返回值：成功时，抛出的值为0， 工艺文件中不存在摘要工艺时，抛出的值为0.（注意：该情况需JAVA程序调用时，判断工艺文件是否存在摘要卡，决定是否调用本接口！否则会报0.，表示失败） 
        /// 注意：即使屏幕上屏蔽掉，不需要操作，程序也会检出到客户端，如果为打开状态，同样会生成摘要工艺放到该文件中
        /// 在操作过该cxp文件，进行保存、检入、检出时，保存修改结果。属性添加至该工艺档案。结果与CAXA中点击SetPdmCard一致
        /// </summary>
        int SetPdmCard2(string CaxaFileName);
    }

}
