/*
 * Exposes SetPdmCard to outside callers. Each call first initialises Log2 against this assembly.
 * It then runs a worker under WaitingDialog.Show, which asks a new BLL.CaXaUtil to update the card
 * for the given file and turns its bool into 1 or 0. The result is read once Show returns.
 * SetPdmCard2 and the explicit BelroVanInterface member only forward to SetPdmCard, and
 * GetFileStatus asks a separate CaXaUtil for a file's state.
 */
using System;
using System.Reflection;
using     System.Windows;
using     System.Windows.Controls;
using System.Windows.Forms;
using SolroVel.Utils;
using BELROVANAddins.Dialog;



namespace FENTEBEX
{
    /// <summary>
    /// Yixipdm公用类，提供SetPdmCard函数组件对外接口
    /// </summary>
    public class Yixipdm : BelroVanInterface
    {
        public Yixipdm()
        {
        }

        /// <summary>
        /// 程序组件自身进程的Assembly对象，通过此对象可以获取组件程序的基本信息。
        /// </summary>
        public static Assembly CurrentAssembly = Assembly.GetExecutingAssembly();



        public static int SetPdmCard(string CaxaFileName)
        {
            #region 日志记录功能函数
            // Init runs on every call: it points Log2.path at a logs folder beside this assembly,
            // gives tid a new value and queues a startup line.
            Log2.Init(CurrentAssembly, true);
            //日志记录
            Log2.build("SetPdmCard", true, true);
            Log2.I("StartTime: .." + DateTime.Now.ToLongTimeString(), "");
            #endregion

            //返回值，定义当参数传入的caxa文件成功发送至PDM时，会修改此值。
            bool status = false;
            int returnValue = 0;  //返回值为数值类型

            //生成独立线程 ，立即开启一个线程，并等待线程返回的结果，
            WaitingDialog.Show(null, (w) =>
            {
                try
                {
                    BLL.CaXaUtil cu = new BLL.CaXaUtil();      //CaxaUtil 对象类 

                    bool caxaStatus = true;  //CaxaActive 曾经负责判断caxa环境是，获取caxactiveX对象的过程已经不需要了。

                    if (caxaStatus)  // 如果CAXA 组件对象获取成功的话，作为前置参数。
                    {
                        // returnValue becomes 1 only when UpdatePdmCard returns true; a false
                        // result or any exception leaves it at 0.
                        status = cu.UpdatePdmCard(CaxaFileName);
                        if (status) returnValue = 1;  //线程中传入的参数为ture时表示成功发送出去，那么主程序遍返回值returnValue设置为1.
                    }
                    else
                    {
                        Log2.E("初始化CAXA开发组件失败", "");
                    }

                }
                catch (Exception e)
                {
                    status = false;
                    // Exceptions are shown in a message box and logged, not rethrown, so the
                    // caller only ever sees the 0 return.
                    System.Windows.Forms.MessageBox.Show(e.ToString());
                    Log2.E(e, "");
                }
            }
        , "发送至PDM...");


            // 返回结果 。发送结果，
            return returnValue;

        }

        public static int SetPdmCard2(string CaxaFileName)
        {
            return SetPdmCard(CaxaFileName);
        }
        /// <summary>
        /// Explicit interface member; callers holding a BelroVanInterface reach the same static
        /// path as SetPdmCard.
        /// </summary>
        int BelroVanInterface.SetPdmCard2(string CaxaFileName)
        {
            return SetPdmCard2(CaxaFileName);
        }
        public string GetFileStatus(string filepath)
        {
            // A fresh CaXaUtil per call; it shares no state with the one used in SetPdmCard.
            BLL.CaXaUtil cu = new BLL.CaXaUtil();
            return cu.GetFileCurrentState(filepath);
        }




    }
}
