/*
 * Keeps one record per drive on a shared serial link: slot 0 for broadcast plus units 1 to 16. It
 * also runs the one-at-a-time command and reply loop for them. sendCommand validates a text
 * command, mirrors its settings into the record and queues it; sendBroadcast queues a command for
 * all units. send_commands_process sends one queued command per call and waits for a reply or a
 * timeout. com_data_parse splits received bytes into lines, and response_process hands each line
 * to parse on the unit addressed last. The port, queues, waiting flag and timer are static and
 * shared by every record, so create_infos must run before the process methods.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO.Ports;
using System.Text;
using System.Windows;

namespace GARVETOR
{
    /// <summary>
    /// VSMDの情報や、送受信したデータを保持するクラス
    /// </summary>
    public class garvetor_information
    {
        /************************************
         * データ受信処理関数群
         ***********************************/

        // 受信データ設定のパースに必要な定数
        private const byte DSM_CMD_DEV = 1;     //!< デバイス情報表示
        /// <summary>
        /// Compared with byte 2 of a reply line; DSM_CMD_STS sends both parse and response_process
        /// down the binary status path.
        /// </summary>
        private const byte DSM_CMD_STS = 2;     //!< 動作状態表示
        private const byte DSM_CMD_GET_CFG = 3; //!< 通信情報、動作条件表示
        private const byte DSM_CMD_GET_DEMO = 4; //!< かんたん試運転情報表示

        /// <summary>
        /// commMode holds one of these; checkCommand uses it to pick the allowed bdr range and to
        /// decide whether cid is accepted.
        /// </summary>
        public const int GARVETOR_COMM_MODE_RS232 = 0;// 通信規格 RS-232の場合
        public const int GARVETOR_COMM_MODE_RS485 = 1;// 通信規格 RS-485の場合

        /// <summary>
        /// cmdMode holds one of these; only in CMD_MODE_CMDLINE does response_process also render
        /// each reply line into resString.
        /// </summary>
        public const int CMD_MODE_NORMAL = 0;// コマンドモード 通常時
        public const int CMD_MODE_CMDLINE = 1;// コマンドモード コマンドライン実行時

        /// <summary>
        /// Written to statusMode when a send throws and when a reply times out.
        /// </summary>
        public const int GARVETOR_SM_STATUS_STRING = 2;// ステータスメッセージモード 要注意(赤色)

        // 状態フラグ status のビット
        public const UInt32 GARVETOR_STATUS_S1 = 0x0001;
        /// <summary>
        /// Single-bit masks for the status word decoded from the binary status reply; test with
        /// (status &amp; mask) != 0. For example status 0x0011 has S1 and POS set.
        /// </summary>
        public const UInt32 GARVETOR_STATUS_S2 = 0x0002;
        public const UInt32 GARVETOR_STATUS_S3 = 0x0004;
        public const UInt32 GARVETOR_STATUS_S4 = 0x0008;
        public const UInt32 GARVETOR_STATUS_POS = 0x0010;
        public const UInt32 GARVETOR_STATUS_SPD = 0x0020;
        public const UInt32 GARVETOR_STATUS_FLT = 0x0040;
        public const UInt32 GARVETOR_STATUS_ORG = 0x0080;
        public const UInt32 GARVETOR_STATUS_STP = 0x0100;
        public const UInt32 GARVETOR_STATUS_WRONG_CMD = 0x0200;
        public const UInt32 GARVETOR_STATUS_FLASH_ERR = 0x0400;
        public const UInt32 GARVETOR_STATUS_DEMO = 0x0800;
        public const UInt32 GARVETOR_STATUS_HIGH_SPEED = 0x1000;
        public const UInt32 GARVETOR_STATUS_POWER = 0x2000;
        public const UInt32 GARVETOR_STATUS_ZERO = 0x4000;

        /// <summary>
        /// 管理するVSMDのインスタンスを返す
        /// 0～16の範囲で、0はブロードキャストアドレス
        /// </summary>
        /// <param name="index">管理するVSMDのインスタンスを返す</param>
        /// <returns></returns>
        public static garvetor_information get_info(int index)
        {
            // index must be 0 to 16 and create_infos must have run; otherwise this throws or
            // returns null.
            return infos[index];
        }

        /// <summary>
        /// 16台分のVSMDのインスタンスと、設定情報を格納するためのインスタンスを作成
        /// </summary>
        public static void create_infos()
        {
            // Fills 17 slots, slot 0 plus units 1 to 16. Calling it again replaces every record,
            // dropping queued commands, received settings and the demo controls.
            for(int i=0;i<17;i++)
            {
                infos[i] = new garvetor_information();
                // Each record gets its 16 demo controls at creation, so get_demo_node works right
                // away.
                infos[i].init_demo();
            }
        }

        /// <summary>
        /// VSMDの情報を保持するインスタンス
        /// </summary>
        public garvetor_information()
        {
        }



        /// <summary>
        /// 保持しているVSMDの情報がVSMD本体から取得したものかどうかを確認する
        /// </summary>
        public bool isCfg
        {
            // parse sets this to true for any text reply that is not device info; reset leaves it
            // unchanged.
            get;
            set;
        }

        /// <summary>
        /// デバイス情報
        /// </summary>
        public string devInfo = null;

        /// <summary>
        /// 動作条件 通信速度
        /// </summary>
        public UInt32 bdr = 2400;

        /// <summary>
        /// 動作条件 RS-485通信時のデバイスID
        /// </summary>
        public UInt32 cid = 1;

        /// <summary>
        /// 動作条件 マイクロステップ設定
        /// </summary>
        public UInt32 mcs = 0;

        /// <summary>
        /// 動作条件 速度[r/s]
        /// </summary>
        public float spd = 0;

        /// <summary>
        /// 動作条件 加速度[r/s/s]
        /// </summary>
        public float acc = 0;

        /// <summary>
        /// 動作条件 減速度[r/s/s]
        /// </summary>
        public float dec = 0;

        /// <summary>
        /// 動作条件 動作中の電流値[A]
        /// </summary>
        public float cra = 0;

        /// <summary>
        /// 動作条件 停止中の電流値[A]
        /// </summary>
        public float crn = 0;

        /// <summary>
        /// 動作条件 原点復帰中の電流値[A]
        /// </summary>
        public float crh = 0;

        /// <summary>
        /// 動作条件 (比較パルス出力)出力1 正方向許容偏差
        /// </summary>
        public UInt32 s1f = 0;

        /// <summary>
        /// 動作条件 (比較パルス出力)出力1 逆方向許容偏差
        /// </summary>
        public UInt32 s1r = 0;

        /// <summary>
        /// 動作条件 (比較パルス出力)出力2 正方向許容偏差
        /// </summary>
        public UInt32 s2f = 0;

        /// <summary>
        /// 動作条件 (比較パルス出力)出力2 逆方向許容偏差
        /// </summary>
        public UInt32 s2r = 0;

        /// <summary>
        /// 動作条件 (比較パルス出力)出力3 正方向許容偏差
        /// </summary>
        public UInt32 s3f = 0;

        /// <summary>
        /// 動作条件 (比較パルス出力)出力3 逆方向許容偏差
        /// </summary>
        public UInt32 s3r = 0;

        /// <summary>
        /// 動作条件 ゼロ復帰方向
        /// </summary>
        public UInt32 zmd = 0;

        /// <summary>
        /// 動作条件 原点オフセット
        /// </summary>
        public UInt32 osv = 0;

        /// <summary>
        /// 動作条件 取得位置補正なし/あり
        /// </summary>
        public UInt32 snr = 0;

        /// <summary>
        /// 動作条件 ゼロセット
        /// </summary>
        public float zsd = 0;
        /// <summary>
        /// 動作条件 ゼロセットパルス数
        /// </summary>
        public int zsp = 0;

        /// <summary>
        /// 動作条件 外部入力信号機能
        /// </summary>
        public UInt32 dmd = 0;

        /// <summary>
        /// 動作条件 外部入力信号のチャタリングフィルタ
        /// </summary>
        public UInt32 dar = 0;

        /// <summary>
        /// 動作条件 パルス入力フィルタ
        /// </summary>
        public UInt32 pas = 0;

        /// <summary>
        /// 動作条件 分解能
        /// </summary>
        public UInt32 res = 1000;

        /// <summary>
        /// 動作条件 使用するステッピングモーターの分解能[deg]
        /// </summary>
        public float ang = 1.8f;
	    /// <summary>
        /// 動作条件 使用するステッピングモーターの使用回転数[r/s]
        /// </summary>
        public int rpm = 60;
        /// <summary>
        /// 動作条件 動作後の減速割合[%]
        /// </summary>
        public float rds = 1.0f;

        /// <summary>
        /// 取得した現在の速度[r/s]
        /// </summary>
        public float curSpd = 0;

        /// <summary>
        /// 取得した現在の位置[pulse]
        /// </summary>
        public int curPos = 0;

        /// <summary>
        /// VSMDの状態フラグ値
        /// </summary>
        public UInt32 status = 0;

        /// <summary>
        /// 指示する位置[pulse]
        /// </summary>
        public int targetPos = 0;



        /// <summary>
        /// かんたん試運転で使用する位置・速度・加減速の登録数。
        /// </summary>
        private int demo_size = 0;
        /// <summary>
        /// かんたん試運転で使用する情報を保持するインスタンス群
        /// </summary>
        private garvetor_demo_info[] demo_infos = new garvetor_demo_info[16];

        /// <summary>
        /// かんたん試運転で使用する情報を格納するインスタンスを作成する
        /// </summary>
        public void init_demo()
        {
            // The count is zeroed so add_demo_node starts filling again from slot 0.
            demo_size = 0;
            // Exactly 16 controls, matching the array size and the limit checked in add_demo_node.
            for (int i = 0; i < 16; i++)
            {
                demo_infos[i] = new garvetor_demo_info();
            }
        }

        /// <summary>
        /// かんたん試行転情報を指定して取得する
        /// </summary>
        /// <param name="index">取得するかんたん試行転情報を格納したindex</param>
        /// <returns>かんたん試行転情報を格納したインスタンス</returns>
        public garvetor_demo_info get_demo_node(int index)
        {
            // No range check: an index outside 0 to 15 throws. Slots past the current count exist
            // but are hidden.
            return demo_infos[index];
        }

        /// <summary>
        /// かんたん試行転情報をクリアする
        /// </summary>
        public void clear_demo_node()
        {
            // Hides every control but keeps its stored values; later additions overwrite the slots
            // one by one from slot 0.
            foreach(garvetor_demo_info demo in demo_infos)
            {
                demo.hide();
            }
            demo_size = 0;
        }

        /// <summary>
        ///　かんたん試行転情報を追加する
        /// </summary>
        /// <param name="pos">指示する位置[pulse]</param>
        /// <param name="spd">速度[r/s]</param>
        /// <param name="acc">加速度[r/s/s]</param>
        /// <param name="dec">減速度[r/s/s]</param>
        public void add_demo_node(int pos, float spd, float acc, float dec)
        {
            // An entry beyond the 16th is dropped without notice, and checkCommand still returns
            // true for that demo add.
            if ( demo_size < 16 )
            {
                // set_info marks the control for redraw only if a value changed. Both the new
                // values and show take effect at the control's next update call.
                demo_infos[demo_size].set_info(pos, spd, acc, dec);
                demo_infos[demo_size].show();
                demo_size++;
            }
        }

        /// <summary>
        /// すべてのパラメータをリセットする
        /// </summary>
        public void reset()
        {
	        // Restores the same defaults as the field initialisers. ang, rpm, rds, devInfo, isCfg
	        // and the queued commands are not touched.
	        bdr=2400;
	        cid=1;

	        mcs=0;

	        spd=0.0f;
	        acc=0.0f;
	        dec=0.0f;

	        cra=0.0f;
	        crn=0.0f;
	        crh=0.0f;

	        s1f=0;
	        s1r=0;
	        s2f=0;
	        s2r=0;
	        s3f=0;
	        s3r=0;

	        zmd=0;
	        osv=0;
	        snr=0;
	        zsd=0.0f;
            zsp = 0;

	        dmd=0;
	        dar=0;
	        pas=0;
	        res=1000;

            // Live readings and the status word are cleared as well, so they read zero until the
            // next status reply is parsed.
            curSpd = 0.0f;
            curPos = 0;
            status = 0;
            targetPos = 0;

            // clear_demo_node zeroes demo_size again and hides the controls; their texts and
            // stored values stay until overwritten.
            demo_size = 0;
            clear_demo_node();
        }


        /// <summary>
        /// VSMDと通信しているシリアル通信用のインスタンスを取得する
        /// </summary>
        public static SerialPort comPort
        {
            get
            {
                // Every record shares this one port; there is no per-unit connection.
                return com_port;
            }
        }

        /// <summary>
        /// インスタンスが管理しているVSMDにコマンドを送信を開始する
        /// </summary>
        /// <param name="cmd">送信するコマンド</param>
        /// <param name="flg">VSMDから応答を受信するかどうか</param>
        private static void _sendCmd(string cmd, bool flg)
        {
            // Nothing is sent and no wait is started while the port is closed. A failed write is
            // shown in the status, and the waiting flag is left as it was.
            if (comPort.IsOpen)
            {
                try
                {
                    // Reply wait passed to GarvetorTimer.start, in the same unit as the timer's
                    // constructor value 1000*1000. A save gets six times the normal wait (1500000
                    // / 250000 = 6).
                    long timeout = 250000;
                    // Splitting lets an addressed save such as "3 sav" be found by its second
                    // token, besides a bare "sav". "sav" followed by other words keeps the normal
                    // wait.
                    string[] commands = cmd.Split(' ');
                    // Exact, case-sensitive match: the command is queued as typed, so "SAV" gets
                    // the short wait.
                    if ("sav".Equals(cmd))
                    {
                        timeout = 1500000;
                    }
                    else if (commands.Length > 1 && "sav".Equals(commands[1]))
                    {
                        timeout = 1500000;
                    }
                    // Each command goes out terminated by a single newline.
                    comPort.Write(cmd + "\n");
                    // cmdString and resString change only after Write returns. The timeout message
                    // then names this command, and the command-line view starts empty for its
                    // reply.
                    cmdString = cmd;
                    resString = "";
                    // The timer is started even when no reply is expected; send_commands_process
                    // checks it only while the waiting flag is set, so such sends never time out.
                    waitResTimer.start(timeout);
                    // Set last. While true, send_commands_process sends nothing until a reply line
                    // or the timeout clears it.
                    flagWaitingRes = flg;
                }
                catch
                {
                    // The command is not retried; getCommand or the broadcast branch has already
                    // removed it from its queue.
                    statusString = "Failed to send command : " + cmd;
                    statusMode = GARVETOR_SM_STATUS_STRING;
                }
            }
        }



        /// <summary>
        /// VSMDに送信した場合に、VSMDがコマンドを受け付けなかった場合に応答を返すバッファ
        /// </summary>
        private static byte[] recieveBuffer = new byte[1024];
        /// <summary>
        /// VSMDに送信した場合に、VSMDがコマンドを受け付けなかった場合に応答が返ってきたバイト数
        /// </summary>
        private static int recieveBufferSize = 0;
        /// <summary>
        /// VSMDに送信した場合に返ってくる応答を格納するリスト
        /// リストに格納された値はResponseList内の処理でパースされる。
        /// </summary>
        private static List<byte[]> reslist = new List<byte[]>();

        /// <summary>
        /// VSMDから送られてくるデータを受信し、応答であれば1行ごとにreslistに格納する
        /// </summary>
        /// <param name="data"></param>
        public static void com_data_parse(byte data)
        {
            // A newline closes the line. The bytes so far are copied into an array of exactly that
            // length so the buffer can be reused. An empty line still adds an empty entry.
            if (data == '\n')
            {
                byte[] swap = new byte[recieveBufferSize];
                System.Buffer.BlockCopy(recieveBuffer, 0, swap, 0, recieveBufferSize);
                // response_process takes entries out under the same lock.
                lock (reslist)
                {
                    reslist.Add(swap);
                }
                recieveBufferSize = 0;
            }
            else if (data == '\r')
            {
                // Carriage returns are dropped, so CRLF and LF endings give the same line.
                return;
            }
            else if (recieveBufferSize < recieveBuffer.Length)
            {
                // Bytes past 1024 are discarded until the next newline; an overlong line is cut
                // short rather than split in two.
                recieveBuffer[recieveBufferSize] = data;
                recieveBufferSize++;
            }
        }

        /// <summary>
        /// ブロードキャストで送る必要のあるコマンドを送信する
        /// </summary>
        /// <param name="bc">送信したいコマンド</param>
        public static void sendBroadcast(string bc)
        {
            // send_commands_process removes entries under the same lock.
            lock (broadcastList)
            {
                broadcastList.Add(bc);
            }
        }

        /// <summary>
        /// ブロードキャストで送る必要のあるコマンドを保持するリスト
        /// </summary>
        public static List<string> broadcastList = new List<string>();

        /// <summary>
        /// 接続するVSMDが何台あるのかを保持するリスト
        /// </summary>
        private static garvetor_information[] infos = new garvetor_information[17];


        /// <summary>
        /// 処理しているVSMDのインデックスを保持する
        /// </summary>
        public static int garvetorIndex = 0;


        /// <summary>
        /// RS-232で通信しているのか、RS-485で通信しているのか
        /// GARVETOR_COMM_MODE_RS232	→	RS-232
        /// GARVETOR_COMM_MODE_RS485	→	RS-485
        /// で、コマンドの送受信のparse処理で使用する
        /// </summary>
        public static int commMode
        {
            // Defaults to 0, which equals GARVETOR_COMM_MODE_RS232.
            get;
            set;
        }

        /// <summary>
        /// 通常時か、コマンドライン実行時か
        /// CMD_MODE_NORMAL		→	通常時
        /// CMD_MODE_CMDLINE	→	コマンドライン実行時
        /// </summary>
        public static int cmdMode
        {
            // Defaults to 0, which equals CMD_MODE_NORMAL, so replies are not rendered into
            // resString until this is changed.
            get;
            set;
        }

        /// <summary>
        /// コマンドラインに送ったコマンド
        /// </summary>
        public static string cmdString
        {
            get;
            set;
        }

        /// <summary>
        /// ステータスに表示するメッセージ
        /// </summary>
        public static string statusString
        {
            // Set in this class only when a send throws or a reply times out; it is not cleared
            // here.
            get;
            set;
        }

        /// <summary>
        /// ステータスに表示するメッセージモード
        ///  0～2の値
        /// 0 →　白	（正常モード 特に何もなし）
        /// 1 →　黄色	（指令受付）
        /// 2　→　赤色	（要注意）
        /// </summary>
        public static int statusMode
        {
            // This class writes only the value GARVETOR_SM_STATUS_STRING (2).
            get;
            set;
        }

        /// <summary>
        /// コマンドラインで受信した応答
        /// </summary>
        public static string resString
        {
            // Emptied at every successful send; filled by response_process only in command-line
            // mode.
            get;
            set;
        }

        /// <summary>
        /// 共用体変数fDataを指定して作成したバイナリから浮動小数点値を取得する
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private float convertFloat(byte[] data)
        {
            // Packs five 7-bit bytes, most significant first, into 32 bits. Each step shifts by 7
            // and ORs in the next byte, so only the low 4 bits of data[0] survive (4 + 4*7 = 32).
            // Example: 00 00 00 01 7F packs to 0xFF.
            TokenValue tmp = new TokenValue();
            tmp.uData = data[0];
            tmp.uData <<= 7;
            tmp.uData |= data[1];
            tmp.uData <<= 7;
            tmp.uData |= data[2];
            tmp.uData <<= 7;
            tmp.uData |= data[3];
            tmp.uData <<= 7;
            tmp.uData |= data[4];
            // fData shares storage with uData, so the packed bits are read as an IEEE 754 single
            // with no numeric conversion. For example, a packed 0x3F800000 reads as 1.0.
            return tmp.fData;
        }

        /// <summary>
        /// 共用体変数uDataを指定して作成したバイナリから符号なし整数値を取得する
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private UInt32 convertUint(byte[] data)
        {
            // Same 7-bit packing as convertFloat; the packed bits are returned as they are.
            TokenValue tmp = new TokenValue();
            tmp.uData = data[0];
            tmp.uData <<= 7;
            tmp.uData |= data[1];
            tmp.uData <<= 7;
            tmp.uData |= data[2];
            tmp.uData <<= 7;
            tmp.uData |= data[3];
            tmp.uData <<= 7;
            tmp.uData |= data[4];
            return tmp.uData;
        }

        /// <summary>
        /// 共用体変数iDataを指定して作成したバイナリから符号あり整数値を取得する
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private int convertInt(byte[] data)
        {
            // Same packing; reading iData treats bit 31 as the sign. For example, data[0] = 0x0F
            // with the other four bytes 0x7F packs to 0xFFFFFFFF and returns -1.
            TokenValue tmp = new TokenValue();
            tmp.uData = data[0];
            tmp.uData <<= 7;
            tmp.uData |= data[1];
            tmp.uData <<= 7;
            tmp.uData |= data[2];
            tmp.uData <<= 7;
            tmp.uData |= data[3];
            tmp.uData <<= 7;
            tmp.uData |= data[4];
            return tmp.iData;
        }

        /// <summary>
        /// 引数で指定したバイナリ群のBCCのチェックサムを確認する
        /// </summary>
        /// <param name="res">BCCのチェックが正しい場合 true</param>
        /// <returns></returns>
        private bool bcc_checksum(byte[] res)
        {
            // The third- and second-to-last bytes hold the check value. The byte shift keeps only
            // bit 0 of the first, moved to bit 7, and the second is ORed into the rest.
            byte bcc = res[res.Length - 3];
            bcc <<= 7;
            bcc |= res[res.Length - 2];

            // XORs bytes 1 through Length-4 into the check value, skipping byte 0 and the last
            // three; a match leaves zero. For a 21-byte status line, bytes 1 to 17 are folded
            // against bytes 18 and 19.
            for (int i = 1; i < res.Length - 3; i++)
            {
                bcc ^= res[i];
            }

            return bcc == 0;
        }

        /// <summary>
        /// 設定に関する応答結果の文字列を基にパースを行う
        /// </summary>
        /// <param name="res"></param>
        public void parse(byte[] res)
        {
            // 動作状態表示の応答はバイナリなので、文字列としては扱わない。
            // 21 bytes: byte 0 opens the line, 1 the drive, 2 the type, then speed (3..7),
            // position (8..12) and status (13..17) as 5 bytes of 7 bits, the check bytes and the
            // closing byte. A line of another length or with a bad check is dropped.
            if (res.Length > 2 && res[2] == DSM_CMD_STS)
            {
                if (res.Length == 21 && bcc_checksum(res))
                {
                    // One scratch array is reused for the three fields; each converter reads just
                    // its five bytes.
                    byte[] val = new byte[5];
                    Array.Copy(res, 3, val, 0, 5);
                    // curSpd, curPos and status change only together, after the length and check
                    // both pass.
                    curSpd = convertFloat(val);
                    Array.Copy(res, 8, val, 0, 5);
                    curPos = convertInt(val);
                    Array.Copy(res, 13, val, 0, 5);
                    status = convertUint(val);
                }
                // Returning here keeps binary status bytes out of the text parsing below, whatever
                // their length.
                return;
            }

            // The whole line, including any leading and trailing bytes, is decoded with the
            // platform's default encoding.
            string s = Encoding.Default.GetString(res, 0, res.Length);

            // スペースで文字列を切る
            string[] sep = s.Split(' ');

            // An empty reply line or a first token shorter than two characters is no device info.
            if (sep[0].Length > 1 && sep[0][0]=='V'&& sep[0][1] == 'S')//!< デバイス情報
            {
                // デバイス情報の格納
                devInfo = sep[0];
            }
            else
            {
                // 設定値から格納
                isCfg = true;
                // Every space-separated token is tried as key=value. Only mcs, cur and dr update
                // the record; keys such as spd or bdr in a reply are ignored.
                foreach (string val in sep)
                {
                    // A token without '=' leaves one element, so reading cmd[1] throws and the
                    // fallback value below is stored.
                    string[] cmd = val.Split('=');
                    if ("mcs".Equals(cmd[0]))
                    {// マイクロステップ
                        try
                        {
                            mcs = uint.Parse(cmd[1]);
                        }
                        catch
                        {
                            // Fallback for a missing or unparsable value; for example "mcs=x"
                            // stores 5.
                            mcs = 5;
                        }
                    }
                    else if ("cur".Equals(cmd[0]))
                    {// 動作中の電流値[A]
                        try
                        {
                            cra = float.Parse(cmd[1]);
                        }
                        catch
                        {
                            // cur sets the running current cra; a bad value stores 0.6.
                            cra = 0.6f;
                        }
                    }
                    else if ("dr".Equals(cmd[0]))
                    {// 停止中の電流値[A]
                        try
                        {
                            crn = float.Parse(cmd[1]);
                        }
                        catch
                        {
                            // dr sets the standstill current crn; a bad value stores 0.6.
                            crn = 0.6f;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// VSMDから応答があった場合に最初にパースを行う処理
        /// </summary>
        public static void response_process()
        {
            // Takes only the oldest line per call; the caller must keep calling to drain the
            // queue.
            byte[] recieveBuf = null;
            lock (reslist)
            {
                if (reslist.Count > 0)
                {
                    recieveBuf = reslist[0];
                    reslist.RemoveAt(0);
                }
            }
            if (recieveBuf != null)
            {
                if (cmdMode == CMD_MODE_CMDLINE)
                {
                    // コマンドラインモードの時は、16進数を文字列に変えて表示する。
                    // ビックエンディアンかリトルエンディアンかで表示するBinaryが変わる。
                    StringBuilder sb = new StringBuilder();
                    // For a text reply, bytes 3 to Length-4 are shown as characters followed by
                    // one space, and the first three and last three as two-digit hex. A status
                    // reply is shown all in hex. Example with a 9-byte text line: bytes 0-2 hex,
                    // bytes 3-5 as text, a space, then bytes 6-8 hex.
                    for (int i = 0; i < recieveBuf.Length; i++)
                    {
                        if (i >= 3 && i <= recieveBuf.Length - 4 && recieveBuf[2] != DSM_CMD_STS)
                        {
                            sb.Append((char)recieveBuf[i]);
                            if (i == recieveBuf.Length - 4)
                            {
                                sb.Append(' ');
                            }
                        }
                        else
                        {
                            sb.AppendFormat("{0:X2} ", recieveBuf[i]);
                        }
                    }
                    // Replaced rather than appended, so only the latest reply line is shown.
                    resString = sb.ToString();
                }
                // A reply is parsed into the unit whose command was sent last, infos[0] before any
                // was sent, and any reply clears the waiting flag.
                (cmdGarvetorObject ?? infos[0]).parse(recieveBuf);
                // Clearing here lets the next call send at once, even for a line that answered a
                // broadcast or came unasked.
                flagWaitingRes = false;
            }
        }

        /// <summary>
        /// 送信予定のコマンドを送信する。
        /// </summary>
        public static void send_commands_process()
        {
            // At most one command is in flight; nothing is sent while a reply is awaited.
            if (!flagWaitingRes)
            {//コマンドを処理してる
                string cmd = null;
                bool flag = true;

                // Broadcasts take priority over every unit's queue, and one is sent per call.
                if( 0< broadcastList.Count)
                {
                    lock (broadcastList)
                    {
                        cmd = broadcastList[0];
                        broadcastList.RemoveAt(0);
                        // A broadcast expects no reply, so the waiting flag stays clear and the
                        // next call can send again.
                        flag = false;
                        // Any reply that still arrives after a broadcast is parsed into slot 0.
                        cmdGarvetorObject = infos[0];
                    }
                }
                else
                {
                    // One slot is visited per call, starting with slot 0. Example: with
                    // garvetorIndex 3 and "sts" queued there, "3 sts" is sent and the index moves
                    // to 4.
                    cmd = infos[garvetorIndex].getCommand(garvetorIndex);
                    if (cmd != null)
                    {// 応答を受け取るVSMDを覚えておく
                        // When the slot had nothing queued, cmdGarvetorObject stays as it was, so
                        // a late reply still goes to the unit addressed last.
                        cmdGarvetorObject = infos[garvetorIndex];
                    }

                    // The index advances even when nothing was sent. A unit with several queued
                    // commands therefore sends at most one per round of 17 slot visits.
                    garvetorIndex++;
                    // Wraps from 17 back to 0, covering all 17 slots.
                    if (garvetorIndex > 16)
                    {
                        garvetorIndex = 0;
                    }
                }
                // コマンドが取得されたら送信する。
                if (cmd!=null)
                {
                    // Unit commands expect a reply. If the port is closed, _sendCmd sends nothing
                    // and the command, already taken from its queue, is lost.
                    _sendCmd(cmd, flag);
                }
            }
            else
            {
                // A closed port ends the wait at once without a timeout message. Later calls keep
                // taking commands, which _sendCmd drops while the port stays closed.
                if (!comPort.IsOpen)
                {
                    flagWaitingRes = false;
                    cmdString = null;
                    resString = "";
                }
                else if (waitResTimer.isTimeout())
                {// 応答を待機中の時は応答がタイムアウトしたかどうかを確認する。
                    // The timed-out command is not resent; the loop simply moves on to the next
                    // one.
                    statusString = "no response ... command : " + cmdString;
                    statusMode = GARVETOR_SM_STATUS_STRING;
                    // Stopped here; the next _sendCmd starts it again with that command's wait.
                    waitResTimer.stop();
                    flagWaitingRes = false;
                }
            }
        }

        /// <summary>
        /// 処理命令コマンドを送るリスト
        /// </summary>
        private List<string> cmdList = new List<string>();

        /// <summary>
        /// VSMDにコマンド送信で送る文字列を格納しておくリストに登録するメソッド
        /// </summary>
        /// <param name="cmd">送信予定のコマンド</param>
        /// <returns></returns>
        public bool sendCommand(string cmd)
        {
            // Null or empty input is neither checked nor queued, and returns false.
            bool ret = false;
            if (null != cmd && !"".Equals(cmd))
            {
                // checkCommand runs first and may already change this record (targetPos, cfg
                // values, demo list). The command is queued whatever it returns, so false only
                // reports a rejected value.
                ret = checkCommand(cmd);
                // getCommand removes entries under the same lock.
                lock (cmdList)
                {
                    cmdList.Add(cmd);
                }
            }
            return ret;
        }

        /// <summary>
        /// GUIから入力された値でコマンド送信に用いる命令コマンドを取得する
        /// 変な値を入力した時は、コマンドを送信しないようにする
        /// </summary>
        /// <param name="cmd">コマンド送信に用いる命令コマンド</param>
        /// <returns>true コマンド送信可能 false 変な値を入れたので送信不可</returns>
        private bool checkCommand(string cmd)
        {
            // Starts true. A rejected value or an unknown command word turns it false, but values
            // accepted before that stay applied.
            bool ret = true;
            // The lower-cased split is used only for matching; the text queued is the original.
            // The first word must be the command name itself.
            string[] tmpcmd = cmd.ToLower().Split(' ');
            if (0 < tmpcmd.Length)
            {
                // Commands with no arguments to check are accepted unchanged.
                if ("dev".Equals(tmpcmd[0]))
                {// デバイス情報取得
                    ;
                }
                else if ("org".Equals(tmpcmd[0]))
                {// 原点復帰動作をする
                    ;
                }
                else if ("mov".Equals(tmpcmd[0]))
                {// 絶対位置移動動作をする
                    ;
                }
                else if ("stp".Equals(tmpcmd[0]))
                {// 動力停止中の状態へ状態遷移する
                    ;
                }
                else if ("pos".Equals(tmpcmd[0]))
                {// 位置を設定する
                    // A missing argument makes tmpcmd[1] throw and is caught like a parse failure;
                    // extra words are ignored.
                    try
                    {
                        int val = int.Parse(tmpcmd[1]);
                        // Accepts ±2,000,000,000; targetPos changes here, before the command is
                        // sent.
                        if (val < -2000000000 || 2000000000 < val)
                        {
                            ret = false;
                        }
                        else
                        {
                            targetPos = val;
                        }
                    }
                    catch
                    {
                        ret = false;
                    }
                }
                else if ("ena".Equals(tmpcmd[0]))
                {// 励磁
                    ;
                }
                else if ("off".Equals(tmpcmd[0]))
                {// 脱励磁
                    ;
                }
                else if ("demo".Equals(tmpcmd[0]))
                {// かんたん試運転
                    // 引数が1つしかない場合は、かんたん試行転情報を一覧で表示する
                    if (1 == tmpcmd.Length)
                    {
                        // "demo" with a second word other than clear or add also ends with true
                        // and no change.
                        ;
                    }
                    // 引数が2つある場合は、かんたん試行転情報の制御命令を認識する
                    else if( "clear".Equals(tmpcmd[1]))
                    {// かんたん試行転情報を初期化する
                        // Clearing happens during the check, before the command leaves the queue.
                        clear_demo_node();
                    }
                    else if ("add".Equals(tmpcmd[1]))
                    {// かんたん試行転情報の追加を行う
                        // Unspecified arguments default to position 0 and this record's current
                        // spd, acc and dec. Example: "demo add pos=500" with spd 2 adds (500, 2,
                        // acc, dec).
                        int   newpos = 0;
                        float newspd = this.spd;
                        float newacc = this.acc;
                        float newdec = this.dec;

                        // 指定された引数を取得する
                        for (int i=2;i<tmpcmd.Length;i++)
                        {
                            // Words that are not exactly key=value, or that have another key, are
                            // skipped without changing ret.
                            string[] set = tmpcmd[i].Split('=');
                            if (set.Length == 2)
                            {
                                if ("pos".Equals(set[0]))
                                {// 引数がpositionの場合は値を適応する
                                    try
                                    {
                                        int val = int.Parse(set[1]);
                                        if(val<-2000000000 || 2000000000<val)
                                        {
                                            ret = false;
                                        }
                                        else
                                        {
                                            newpos = val;
                                        }
                                    }
                                    catch
                                    {
                                        ret = false;
                                    }
                                }
                                else if ("spd".Equals(set[0]))
                                {// 引数がspeedの場合は値を適応する
                                    try
                                    {
                                        float val = float.Parse(set[1]);
                                        // Same limits as the cfg keys: spd within ±128000, acc and
                                        // dec within 0 to 128000000.
                                        if (val < -128000 || 128000 < val)
                                        {
                                            ret = false;
                                        }
                                        else
                                        {
                                            newspd = val;
                                        }
                                    }
                                    catch
                                    {
                                        ret = false;
                                    }
                                }
                                else if ("acc".Equals(set[0]))
                                {// 引数がaccelerationの場合は値を適応する
                                    try
                                    {
                                        float val = float.Parse(set[1]);
                                        if (val < 0 || 128000000 < val)
                                        {
                                            ret = false;
                                        }
                                        else
                                        {
                                            newacc = val;
                                        }
                                    }
                                    catch
                                    {
                                        ret = false;
                                    }
                                }
                                else if ("dec".Equals(set[0]))
                                {// 引数がdecelerationの場合は値を適応する
                                    try
                                    {
                                        float val = float.Parse(set[1]);
                                        if (val < 0 || 128000000 < val)
                                        {
                                            ret = false;
                                        }
                                        else
                                        {
                                            newdec = val;
                                        }
                                    }
                                    catch
                                    {
                                        ret = false;
                                    }
                                }
                            }
                        }

                        // Nothing is added if any given value was rejected; cfg, by contrast,
                        // keeps the valid keys.
                        if(ret)
                        {
                            add_demo_node(newpos, newspd, newacc, newdec);
                        }
                    }
                }
                else if ("sts".Equals(tmpcmd[0]))
                {// ステータス表示
                    ;
                }
                else if ("cfg".Equals(tmpcmd[0]))
                {// 管理している動作条件の設定・取得

                    // 引数分を処理していく
                    for (int i = 1; i < tmpcmd.Length; i++)
                    {
                        // パースする
                        string[] set = tmpcmd[i].Split('=');
                        // Tokens without exactly one '=' are skipped silently and leave ret
                        // unchanged.
                        if (set.Length == 2)
                        {

                            // Each valid value is stored as soon as it is read. In "cfg spd=10
                            // acc=-1", spd becomes 10 while the call returns false.
                            if ("bdr".Equals(set[0]))
                            {// 通信速度の設定
                                try
                                {
                                    UInt32 val = UInt32.Parse(set[1]);
                                    // The allowed rate depends on commMode: 2400 to 230400 under
                                    // RS-485, 9600 to 921600 under RS-232. Any other commMode
                                    // accepts every rate that parses. Example: bdr=4800 passes
                                    // under RS-485 and fails under RS-232.
                                    if ( commMode == GARVETOR_COMM_MODE_RS485 && (val<2400 || 230400<val) )
                                    {
                                        ret = false;
                                    }
                                    else if( commMode == GARVETOR_COMM_MODE_RS232 && (val<9600 || 921600<val) )
                                    {
                                        ret = false;
                                    }
                                    else
                                    {
                                        bdr = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if (GARVETOR_COMM_MODE_RS485 == commMode && "cid".Equals(set[0]))
                            {// RS-485による通信の時のみ使用する。　RS-232通信では使用しない。
                                // Under RS-232 the cid key matches none of the later branches and
                                // is ignored without changing ret.
                                try
                                {
                                    UInt32 val = UInt32.Parse(set[1]);
                                    if (val<1 || 16<val)
                                    {
                                        ret = false;
                                    }
                                    else
                                    {
                                        cid = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("mcs".Equals(set[0]))
                            {// マイクロステップの設定 重要
                                try
                                {
                                    // UInt32.Parse throws on a negative number or on non-digits,
                                    // so such input is rejected in the catch.
                                    UInt32 val = UInt32.Parse(set[1]);
                                    if (val < 0 || 5 < val)
                                    {// 0～5の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        mcs = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("spd".Equals(set[0]))
                            {// 速度
                                try
                                {
                                    // float.Parse follows the current culture's number format,
                                    // including its decimal separator.
                                    float val = float.Parse(set[1]);
                                    if (val < -128000 || 128000 < val)
                                    {//-128000v256～128000v256の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        spd = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("acc".Equals(set[0]))
                            {// 加速度
                                try
                                {
                                    float val = float.Parse(set[1]);
                                    if (val < 0 || 128000000 < val)
                                    {//0～128000000v256／65.536msの範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        acc = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("dec".Equals(set[0]))
                            {// 減速度
                                try
                                {
                                    float val = float.Parse(set[1]);
                                    if (val < 0 || 128000000 < val)
                                    {// 0～128000000v256／65.536msの範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        dec = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("cra".Equals(set[0]))
                            {// 運転中の電流値
                                try
                                {
                                    float val = float.Parse(set[1]);
                                    // The three currents cra, crn and crh share the range 0.0 to
                                    // 2.5.
                                    if (val < 0.0 || 2.5 < val)
                                    {// 0.0～2.5 の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        cra = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("crn".Equals(set[0]))
                            {// 停止中の電流値
                                try
                                {
                                    float val = float.Parse(set[1]);
                                    if (val < 0.0 || 2.5 < val)
                                    {// 0.0～2.5 の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        crn = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("crh".Equals(set[0]))
                            {// 原点復帰中の電流値
                                try
                                {
                                    float val = float.Parse(set[1]);
                                    if (val < 0.0 || 2.5 < val)
                                    {// 0.0～2.5 の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        crh = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("s1f".Equals(set[0]))
                            {// (比較パルス出力)出力1 正方向許容偏差の設定
                                try
                                {
                                    UInt32 val = UInt32.Parse(set[1]);
                                    if (val < 0 || 7 < val)
                                    {// 0～7の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        s1f = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("s1r".Equals(set[0]))
                            {// (比較パルス出力)出力1 逆方向許容偏差の設定
                                try
                                {
                                    UInt32 val = UInt32.Parse(set[1]);
                                    if (val < 0 || 7 < val)
                                    {// 0～7の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        s1r = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("s2f".Equals(set[0]))
                            {// (比較パルス出力)出力2 正方向許容偏差の設定
                                try
                                {
                                    UInt32 val = UInt32.Parse(set[1]);
                                    if (val < 0 || 7 < val)
                                    {// 0～7の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        s2f = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("s2r".Equals(set[0]))
                            {// (比較パルス出力)出力2 逆方向許容偏差の設定
                                try
                                {
                                    UInt32 val = UInt32.Parse(set[1]);
                                    if (val < 0 || 7 < val)
                                    {// 0～7の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        s2r = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("zmd".Equals(set[0]))
                            {// ゼロ復帰方向の設定
                                try
                                {
                                    UInt32 val = UInt32.Parse(set[1]);
                                    if (val < 0 || 1 < val)
                                    {// 0～1の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        zmd = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("osv".Equals(set[0]))
                            {// 原点オフセットの設定
                                try
                                {
                                    UInt32 val = UInt32.Parse(set[1]);
                                    if (val < 0 || 1 < val)
                                    {// 0～1の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        osv = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("snr".Equals(set[0]))
                            {// 取得位置補正なし/ありの設定
                                try
                                {
                                    UInt32 val = UInt32.Parse(set[1]);
                                    if (val < 0 || 1 < val)
                                    {// 0～1の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        snr = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("zsd".Equals(set[0]))
                            {// ゼロセットの設定
                                try
                                {
                                    float val = float.Parse(set[1]);
                                    if (val < -128000 || 128000 < val)
                                    {//-128000v256～128000v256の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        zsd = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("zsp".Equals(set[0]))
                            {// ゼロセットパルス数の設定
                                try
                                {
                                    // int.Parse already throws for values outside the Int32 range,
                                    // before the explicit limit is checked.
                                    int val = int.Parse(set[1]);
                                    if (val < -2000000000 || 2000000000 < val)
                                    {// -2000000000～2000000000の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        zsp = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("dmd".Equals(set[0]))
                            {// 外部入力信号機能の設定
                                try
                                {
                                    UInt32 val = UInt32.Parse(set[1]);
                                    if (val < 0 || 2 < val)
                                    {// 0～2の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        dmd = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("dar".Equals(set[0]))
                            {// 外部入力信号のチャタリングフィルタの設定
                                try
                                {
                                    UInt32 val = UInt32.Parse(set[1]);
                                    if (val < 0 || 60 < val)
                                    {// 0～60の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        dar = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("pas".Equals(set[0]))
                            {// パルス入力フィルターの設定
                                try
                                {
                                    UInt32 val = UInt32.Parse(set[1]);
                                    if (val < 0 || 1 < val)
                                    {// 0～1の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        pas = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                            else if ("res".Equals(set[0]))
                            {// 分解能の設定
                                try
                                {
                                    UInt32 val = UInt32.Parse(set[1]);
                                    if (val < 1000 || 20000 < val)
                                    {// 1000～20000の範囲であることを厳密にチェック(VSMD側もチェック有のため2020/03/03の確認では動作に影響なし)
                                        ret = false;
                                    }
                                    else
                                    {
                                        res = val;
                                    }
                                }
                                catch
                                {
                                    ret = false;
                                }
                            }
                        }
                    }
                }
                else if ("sav".Equals(tmpcmd[0]))
                {// 動作条件や通信速度をVSMDのフラッシュROMに保存する
                    // sav is only checked here; _sendCmd chooses its longer reply wait.
                    ;
                }
                else if ("zero".Equals(tmpcmd[0]))
                {// ゼロセットを操作する。
                    // zero needs a second word of start or stop; nothing else passes.
                    if (1 == tmpcmd.Length)
                    {// 引数がない
                        ret = false;
                    }
                    else if ("start".Equals(tmpcmd[1]))
                    {// ゼロセットを開始する
                        ;
                    }
                    else if ("stop".Equals(tmpcmd[1]))
                    {// ゼロセットを停止する
                        ;
                    }
                    else
                    {
                        ret = false;
                    }
                }
                else
                {// 命令コマンド以外が入力された
                    ret = false;
                }
            }
            else
            {// 何も入力されていない
                ret = false;
            }
            return ret;
        }


        /// <summary>
        /// 管理を行っているVSMDインスタンスのインデックス番号に対して、
        /// 送信するコマンドリストから1個ずつ取り出して返す。
        /// </summary>
        /// <returns>コマンドを返す</returns>
        public string getCommand(int index)
        {
            string command = null;
            // Count is read once without the lock so an empty queue skips locking, then read again
            // under the lock before removing.
            if (0 < cmdList.Count)
            {
                lock (cmdList)
                {
                    if (0 < cmdList.Count)
                    {
                        // Slot 0 gets the command unprefixed; slot n gets "n " in front, e.g.
                        // index 2 with "mov" gives "2 mov".
                        if (0 == index)
                        {// GARVETOR1号機なのでindexはつけない・・・
                            command = cmdList[0];
                        }
                        else
                        {// GARVETOR2号機以降は、indexをコマンドの頭につける
                            command = index + " " + cmdList[0];
                        }
                        // Removed as it is handed out, so a command that later fails to send is
                        // not kept.
                        cmdList.RemoveAt(0);
                    }
                }
            }
            return command;
        }

        /// <summary>
        /// VSMDに現在の状態を調べるコマンドを返す。
        /// ポーリングするときに用いる
        /// </summary>
        /// <param name="index">index GARVETOR [1～16]のインデックスでコマンドを返す。</param>
        /// <returns>現在のVSMDの状態を返すコマンド</returns>
        public string getCommandSts(int index)
        {
            // Same prefix rule as getCommand: index 5 gives "5 sts", while 0 or below gives a bare
            // "sts".
            string cmd = "sts";
            if (0 < index)
            {
                cmd = index + " " + cmd;
            }
            return cmd;
        }

        /// <summary>
        /// コマンドを実行してから、応答が返ってくるまで待つ時間を設定するタイマー
        /// </summary>
        private static GarvetorTimer waitResTimer = new GarvetorTimer(1000 * 1000L);//1sタイマー

        /// <summary>
        /// All three fields sit at offset 0 of a 4-byte struct, so writing uData and reading fData
        /// or iData reinterprets the same bits.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 4)]
        private struct TokenValue
        {
            [FieldOffset(0)]
            public Int32 iData;
            [FieldOffset(0)]
            public UInt32 uData;
            [FieldOffset(0)]
            public float fData;
        };

        /// <summary>
        /// VSMDと通信しているシリアルポートのインスタンス
        /// GUIで通信を設定した後のみ使用する。
        /// 設定前に使用すると強制に終了する
        /// </summary>
        private static SerialPort com_port = new SerialPort();

        /// <summary>
        /// GUIで表示しているどのVSMDにコマンド送信を行っているのかを判別するためのフラグ
        /// </summary>
        private static garvetor_information cmdGarvetorObject = null;

        /// <summary>
        /// 応答を待っているどうかを判断するフラグ
        /// </summary>
        private static bool flagWaitingRes = false;
    }
}
