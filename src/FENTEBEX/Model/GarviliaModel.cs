/*
 * Plain data holders with public get/set properties and no behaviour of their own. They cover
 * component and file references, the fields a dialog shows, one serial-port reading with its time,
 * raw bytes and text, a card with fields D1 to D38, and one process step. No class validates or
 * converts anything; every property is a string except the reading's time and bytes. Each class
 * has a public parameterless constructor and settable properties, so Db2.RowToModel can fill any
 * of them from a DataRow whose column names match the property names, ignoring case.
 */
using System;
using System.Windows.Controls;

namespace FENTEBEX.Model
{
    /// <summary>
    /// Holds no fields or properties, and its constructor does nothing, so an instance carries no
    /// data.
    /// </summary>
    public class GarviliaModel
    {
        public GarviliaModel()
        {
            
        }



    }


    /// <summary>
    /// 中心控制器返回的数据ComponentName
    /// </summary>
    public class FromToListModel
    { 
        /// <summary>
        /// All seven properties start as null and nothing here fills them; the code that builds the
        /// object must set each one it needs.
        /// </summary>
        public  string splineId { get; set; }

        public  string queryId { get; set; }

        public  string toCompRef { get; set; }

        public  string fromCompRef { get; set; }

        public  string xmlFileName { get; set; }

        /// <summary>
        /// FileName differs from xmlFileName only by prefix and casing; the two are independent and
        /// never kept in step.
        /// </summary>
        public string FileName { get; set; }


        public string selectName { get; set; }

    }

    //对话框表示到视图的字段与中心控制器返回的字段qieuery对象模型
    public class FileInfoModel
    {
        /// <summary>
        /// The six properties start as null; ComponentName, ComponentReference and SelectName
        /// repeat the names used in ComponentReferenceModel, so values can be copied between them
        /// by name.
        /// </summary>
        public string ComponentName {set; get;}

        public string ComponentFileName { get; set; }

        public string XmlFilePath { set; get; }

        public string AssyName { get; set; }

        public string ComponentReference { set; get; }

        public string SelectName { get; set; }

    }
   //对话框的差异数据模型
    public class ComponentReferenceModel
    {
        public string ComponentName { get; set; }

        public string ComponentReference { get; set; }

        public string SelectName { get; set; }

    }

    /// <summary>
    /// 测高仪采集串口数据模型
    /// </summary>
    //如果 time 字段没有经行设置，则time属性时当前时间
    public class SerialPortDataModel
    {
        /// <summary>
        /// Set to the current time when the object is constructed. A reading whose time is never
        /// assigned reports when the model was created, not when its bytes arrived.
        /// </summary>
        private DateTime _time = DateTime.Now;
        public DateTime time
        {
            set {
                this._time = value;
            }
            get
            {
                return this._time;
            }
        }
        private  byte[] _buffer;
        public byte[] buffer
        {
            get { return this._buffer; }
            // The setter keeps the array reference it is given, so later changes the caller makes
            // to that array show through this property.
            set {
                this._buffer = value;
            }
        }

        private string _str;
        /// <summary>
        /// Independent of buffer; nothing here derives the text from the bytes or keeps the two
        /// consistent.
        /// </summary>
        public string str {
            get { return this._str; }
            set { this._str = value; }  
        }
        

    }


    /// <summary>
    /// 工艺卡公共信息：零件图号及数据卡字段 D1..D38
    /// </summary>
    public class GarviliaXMLDataModel
    {
        /// <summary>
        /// 零件图号
        /// </summary>
        public string Itemlingjiantuhao { set; get; }

        /// <summary>
        /// D1 to D38 are separate, unrelated strings; code that fills them by reflection or by
        /// column name must use these exact names.
        /// </summary>
        public string D1 { set; get; }
        public string D2 { set; get; }
        public string D3 { set; get; }
        public string D4 { set; get; }
        public string D5 { set; get; }
        public string D6 { set; get; }
        public string D7 { set; get; }
        public string D8 { set; get; }
        public string D9 { set; get; }
        public string D10 { set; get; }
        public string D11 { set; get; }
        public string D12 { set; get; }
        public string D13 { set; get; }
        public string D14 { set; get; }
        public string D15 { set; get; }
        public string D16 { set; get; }
        public string D17 { set; get; }
        public string D18 { set; get; }
        public string D19 { set; get; }
        public string D20 { set; get; }
        public string D21 { set; get; }
        public string D22 { set; get; }
        public string D23 { set; get; }
        public string D24 { set; get; }
        public string D25 { set; get; }
        public string D26 { set; get; }
        public string D27 { set; get; }
        public string D28 { set; get; }
        public string D29 { set; get; }
        public string D30 { set; get; }
        public string D31 { set; get; }
        public string D32 { set; get; }
        public string D33 { set; get; }
        public string D34 { set; get; }
        public string D35 { set; get; }
        public string D36 { set; get; }
        public string D37 { set; get; }
        public string D38 { set; get; }
    }

    /// <summary>
    /// 中控对象模型
    /// </summary>
    public class GarviliaXmlGXDataModel
    {
        /// <summary>
        /// 工序记录号
        /// </summary>
        public string GxRecordNum { set; get; }
        /// <summary>
        /// 工序编码
        /// </summary>
        public string GxId { set; get; }
        /// <summary>
        /// 工序名称
        /// </summary>
        public string GxName { set; get; }
        /// <summary>
        /// 工序内容
        /// </summary>
        public string GxContent { set; get; }
        /// <summary>
        /// 工序设备
        /// </summary>
        public string GxEquipment { set; get; }
        /// <summary>
        /// 选定模具
        /// </summary>
        public string GxMould { set; get; }
        /// <summary>
        /// 工序备注
        /// </summary>
        public string GxRemark { set; get; }

        /// <summary>
        /// 工时
        /// </summary>
        public string GxHour { set; get; }

    }



}
