/*
 * Writes log lines to one file per day through a background thread. The static WriteLog formats a
 * line with the time, the tid set by Init, a type and an optional tag, then adds it to a shared
 * queue. The first write starts a thread that drains this queue every 100 ms and appends the lines
 * to a yyyy-MM-dd.log file under path. Init sets path, tid and the static debug switch. Instances
 * from build carry a fixed tag and their own debug and error switches, and forward to the static
 * methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace SolroVel.Utils
{
    /// <summary>
    /// 基于文件的日志记录模块
    /// 适用的前提:日志信息由单线程产生！！！
    /// 功能：
    /// 1. 区分日志信息类别（ I=INFO,D=DEBUG,E=ERROR ）
    /// 2. 日志信息定位（ 通过日志信息附带的m附加信息(例如模块名)定位）
    /// 3. 按天存储日志信息
    /// 4. 线程产生⽇志，⽇志的写入必须同步
    /// </summary>

    //使用 Log2.I() Log2.D() Log2.E() 需要提前初始化 Log2.Init()
    public class Log2
    {
        /// <summary>
        /// Returns a new instance bound to tag m; nothing is registered or stored statically.
        /// </summary>
        public static Log2 build(
             string m = "",
             bool swDebug = true,
            bool swError = true
            )
        {
            return new Log2(m, swDebug, swError);

        }

        private string _m = "";
        private bool swDebug = true;
        private bool swError = true;

        public Log2(
            string m,
             bool swDebug = true,
            bool swError = true
            )
        {
            _m = m;
            this.swDebug = swDebug;
            this.swError = swError;
        }

        public void I(string msg)
        {
            I(msg, _m);
        }

        public void D(string msg)
        {
            // The instance switch is checked here, and static D then checks the static debug flag,
            // so both must be on for the line to be written.
            if (!swDebug) return;
            D(msg, _m);
        }

        public string Sql(string msg)
        {
            // msg is returned unchanged either way, so a call can wrap a SQL string inline; it is
            // logged only when both switches are on.
            if (!swDebug)
                return msg;
            else
                return Sql(msg, _m);
        }

        public void E(string msg)
        {
            // Only the instance swError gates errors; the static E has no switch.
            if (!swError) return;
            E(msg, _m);
        }

        public void E(Exception e)
        {
            if (!swError) return;
            E(e, _m);
        }

        private static Queue<string> msg = new Queue<string>();
        private static Thread t_log;
        private static bool threadIsStart = false;
        private static bool pause = false;

        public static string Msg
        {
            set
            {
                // Enqueued under the queue's lock; the writer thread dequeues under the same lock.
                lock (msg) msg.Enqueue(value);
                if (!threadIsStart)
                {
                    ThreadStart();
                }
            }
        }

        /// <summary>
        /// Reads the static flag, so every instance reports the same status.
        /// </summary>
        public bool LogStatus { get { return threadIsStart; } }

        static bool ThreadStart()
        {
            try
            {
                t_log = new Thread(LogWrite);
                // A background thread does not keep the process alive, so lines still queued at
                // exit may never reach the file.
                t_log.IsBackground = true;
                threadIsStart = true;
                t_log.Start(); //线程开启
                return true;
            }
            catch (Exception e)
            {
                e.ToString();
                return false;
            }

        }

        static void LogWrite()//日志线程逻辑
        {
            while (true)
            {
                var s1 = "";
                while (!pause)
                {
                    if (msg.Count > 0)  //队列中有日志消息时，本次写入日志
                    {
                        // Each pass dequeues while j grows and msg.Count shrinks, so one pass
                        // writes about half the queue. With 4 queued, j=0 and j=1 write two lines,
                        // and the other two follow after the 100 ms sleep, still in order.
                        for (int j = 0; j < msg.Count; j++)
                        {
                            // The date is taken when the line is written, not when it was queued,
                            // so a line queued just before midnight can land in the next day's
                            // file.
                            var datetimestr = DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                            try
                            {
                                if (s1 == "")  //s1 变量用于出现异常的缓存。
                                {
                                    lock (msg) s1 = msg.Dequeue();
                                }
                                var pathstr = Log2.path;
                                // Creates the folder if it is missing and does nothing otherwise,
                                // so a deleted logs folder is recreated on the next line.
                                Directory.CreateDirectory(pathstr);
                                var fileinfo = new System.IO.FileInfo(System.IO.Path.Combine(pathstr, datetimestr));
                                if (!fileinfo.Exists)
                                {
                                    using (fileinfo.Create())
                                    {

                                    }
                                }
                                using (StreamWriter sw = fileinfo.AppendText())
                                {
                                    sw.WriteLine(s1);
                                }
                            }
                            catch (Exception ex)
                            {
                                System.Diagnostics.Debug.WriteLine(ex.Message);
                            }
                            finally
                            {
                                // Cleared even after a failed write, so that line is lost and not
                                // retried.
                                s1 = "";  //记录完成后清空所s1变量。
                            }
                        }
                    }
                    Thread.Sleep(100);
                }
                Thread.Sleep(100);
            }

        }


        //供外部调⽤的接⼝函数，外部调⽤此函数来插⼊⽇志msg是⽇志消息，m 是附加信息/模块标识，type是⽇志⽂件内的类型：INFO 

        public static void WriteLog(string msg, string m = "", string type = "INFO")
        {
            if (!threadIsStart)
            {
                ThreadStart();
            }
            // The thread is started even for an empty message, which is then dropped without being
            // queued.
            if (string.IsNullOrEmpty(msg)) return;
            if (!string.IsNullOrEmpty(m))
                m = " " + m;
            // The line reads: time in yyyy-MM-dd HH:mm:ss, " -" and tid, " -" and the type, the
            // tag with its leading space, " : " and the message.
            Log2.Msg = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                + " -" + tid
                + " -" + type + m + " : " + msg;
        }


        public static void Init(Assembly assembly, bool debug = false)
        {
            // path becomes a logs folder beside the assembly file; tid becomes the current tick
            // count, so each Init marks the lines from that run.
            path = Path.Combine(Path.GetDirectoryName(assembly.Location), "logs");
            tid = $"{DateTime.Now.Ticks}";
            Log2.debug = debug;
            Log2.WriteLog("App Startup" + (Log2.debug ? "[debug]" : "") + " v1.0.2");
        }
        public static void Init(string appID, bool debug = false)
        {
            //初始程序的logs⽬录，针对WPF程，当前⽬录⽆写权限，因此调⽤此函数来改变程序的写⽇志的⽬录 
            path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData)
                + "\\AlneviaTech\\" + appID + "\\logs\\";
            // Same role as in the other overload; the path set just above is under the local
            // application data folder and ends with a separator.
            tid = DateTime.Now.Ticks.ToString();
            Log2.debug = debug;
            Log2.WriteLog("App Startup....log.path V20210111 ：" + path);
            Log2.WriteLog("Log.Management.module Ver.20210111");

        }
        //外部调⽤的⽇志插⼊接⼝函数，信息I=INFO
        public static void I(string msg, string m = "")
        {
            Log2.WriteLog(msg, m, "INFO");
        }
        //外部调⽤⽇志插⼊接⼝函数,信息D=DEBUG
        public static void D(string msg, string m = "")
        {
            // Dropped unless the static debug flag was set by Init.
            if (!debug) return;
            Log2.WriteLog(msg, m, "DEBUG");
        }
        //外部调⽤⽇志插⼊接⼝函数,信息Sql=SQL
        public static string Sql(string msg, string m = "")
        {
            // Same as the instance Sql: msg always comes back, and is logged with type DEBUG only
            // when debug is on.
            if (!debug) return msg;
            else
            {
                Log2.WriteLog(msg, m, "DEBUG");
                return msg;
            }
        }

        //外部调⽤⽇志插⼊接⼝函数,信息E=ERROR
        public static void E(string msg, string m = "")
        {
            Log2.WriteLog(msg, m, "ERROR");
        }

        public static void E(Exception e, string m = "")
        {
            // Only the exception's Message is logged; its type and stack trace are not.
            E(e.Message, m);
        }



        //旧的继续使用的写日志方法，以前的方法没有生成文件，导致偷偷异常处理，导致问题不容易被解决。
        public static void _WriteLog(string msg, string m = "", string type = "INFO")
        {

            // Writes at once on the caller's thread to a separate daily file ending in
            // _OldWriteLogFuntion.log, bypassing the queue and the background thread; it uses the
            // current path and tid.
            if (string.IsNullOrEmpty(msg)) return;

            var datetimestr = DateTime.Now.ToString("yyyy-MM-dd") + "_OldWriteLogFuntion.log";
            try
            {
                var pathstr = Log2.path;
                Directory.CreateDirectory(pathstr);
                var fileinfo = new System.IO.FileInfo(System.IO.Path.Combine(pathstr, datetimestr));
                if (!fileinfo.Exists)
                {
                    using (fileinfo.Create())
                    {

                    }
                }
                using (StreamWriter sw = fileinfo.AppendText())
                {
                    if (!string.IsNullOrEmpty(m))
                        m = " " + m;
                    sw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                        + " -" + tid
                        + " -" + type + m + " : " + msg);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// This stays "." until an Init call. Until then files go to the current directory,
        /// relative to it.
        /// </summary>
        public static string path = ".";
        /// <summary>
        /// Empty until Init runs, so earlier lines show an empty id.
        /// </summary>
        public static string tid = "";
        public static bool debug = false;
    }



}
