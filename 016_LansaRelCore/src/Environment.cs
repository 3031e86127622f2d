/*
 * Exposes the product's process-wide settings as static properties, each filled on first read and
 * then kept in a private static field. Installer data (product key, version, product name) and the
 * Windows product ID come from the registry, and the nested Path class builds folder paths from
 * the InstallRoot registry value or from this assembly's location. The remaining settings are read
 * by key from the LansaRel.config file through one shared ConfigXmlFile, which GetDefinition and
 * SetDefinition create on first use from Path.LansaRelConfigFile, so Path.Root is resolved before
 * the first setting is read. Every config-backed getter falls back to a built-in default on any
 * failure, while the registry-backed product values stay null. Every setter goes through
 * SetDefinition, which calls Configuration.CheckRole_Privilege before writing and saving the file,
 * and only then updates the cached field. NameValueCache is a separate remotable string map with
 * no lease expiry.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Reflection;

namespace LansaRel.Core
{
    /// <summary>LansaRel 환경을 담당한다. 실제 응용으로 Registry와 Path를 싼다.</summary>
    public class Environment
    {
        #region Registry relative
        /// <summary>업그레이드 코드 레지스트리 경로.</summary>
        internal const string UpgradeCodeRegPath = @"Installer\UpgradeCodes\0A95CE9F474AD5946B3FAA2B775776A3";
        /// <summary>프로덕트 코드 레지스트리 경로.</summary>
        private static string productCodeRegPath;
        /// <summary>프로덕트 코드 레지스트리 경로.</summary>
        private static string ProductCodeRegPath
        {
            // Each read of this key depends on the upgrade code key under HKEY_CLASSES_ROOT, and
            // the result feeds Version and ProductName.
            get
            {
                // Null means "not resolved yet", so a failed lookup is retried on every later read
                // instead of being cached.
                if (productCodeRegPath == null)
                {
                    try
                    {
                        // The first value name under the upgrade code key is taken as the product
                        // code subkey. If the key is missing, OpenSubKey returns null, the
                        // GetValueNames call throws, and the empty catch leaves the field null. If
                        // the key has no values, indexing [0] throws and the result is the same.
                        productCodeRegPath = @"Installer\Products\" +
                            Registry.ClassesRoot.OpenSubKey(UpgradeCodeRegPath)
                            .GetValueNames()[0];
                    }
                    catch { }
                }
                // May return null; callers such as Version and ProductName then fail inside their
                // own try blocks and also return null.
                return productCodeRegPath;
            }
        }

        /// <summary>버전명.</summary>
        private static string version;
        /// <summary>버전명.</summary>
        public static string Version
        {
            get
            {
                // A null ProductCodeRegPath makes OpenSubKey throw, which the catch swallows, so
                // Version stays null and is retried on the next read.
                if (version == null)
                {
                    try // 32비트 형식의 버전명 정보로부터 버전을 문자열로 출력한다.
                    {
                        // The installer stores the version as one packed 32-bit number;
                        // Convert.ToInt64 widens it so the shifts below work on a non-negative
                        // value.
                        long val = Convert.ToInt64(Registry.ClassesRoot
                            .OpenSubKey(ProductCodeRegPath).GetValue("Version"));
                        // Bits 0 to 15 hold the third component. Example: val = 0x01020003 gives
                        // build = 3.
                        int build = (int)(val & 0x0000FFFF);
                        // Bits 16 to 23 hold the second component. For 0x01020003, (val >> 16) is
                        // 0x0102 and masking with 0xFF gives 2.
                        int revision = (int)(val >> 16) & 0x000000FF;
                        // Bits 24 to 31 hold the first component. For 0x01020003, (val >> 16) &
                        // 0xFF00 is 0x0100, and shifting right by 8 gives 1.
                        int minor = (int)((val >> 16) & 0x0000FF00) >> 8;
                        // System.Version's constructor takes the components in display order, so
                        // the example value 0x01020003 is rendered as "1.2.3".
                        version = new System.Version(minor, revision, build).ToString();
                    }
                    catch { }
                }
                return version;
            }
        }

        /// <summary>제품명.</summary>
        private static string productName;
        /// <summary>제품명.</summary>
        public static string ProductName
        {
            get
            {
                // Like Version, the product name depends on ProductCodeRegPath; a missing key or
                // value leaves this null and retried.
                if (productName == null)
                {
                    try
                    {
                        productName = (string)Registry.ClassesRoot.
                            OpenSubKey(ProductCodeRegPath).GetValue("ProductName");
                    }
                    catch { }
                }
                return productName;
            }
        }

        /// <summary>운영체제 제품 ID.</summary>
        private static string windowsProductId;
        /// <summary>운영체제 제품 ID.</summary>
        public static string WindowsProductId
        {
            get
            {
                if (windowsProductId == null)
                {
                    try
                    {
                        // GetValue's second argument supplies "LansaRel" when the ProductId value
                        // is absent. A missing key, or a value that is not a string, throws
                        // instead and reaches the catch below, so after the first read this field
                        // is never null.
                        windowsProductId = (string)Registry.LocalMachine
                            .OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion")
                            .GetValue("ProductId", "LansaRel");
                    }
                    catch
                    {
                        // This fallback matches the GetValue default above, so callers see the
                        // same text whether the key or only the value is missing.
                        windowsProductId = "LansaRel";
                    }
                }
                return windowsProductId;
            }
        }
        #endregion

        /// <summary>Win XP 여부</summary>
        private static object isWinXP;
        /// <summary>Win XP 여부.</summary>
        internal static bool IsWinXP
        {
            get
            {
                // The boxed object acts as a tri-state cache: null means "not computed", otherwise
                // it holds a boxed bool.
                if (isWinXP == null)
                {
                    // Only the first three characters of the version string are parsed, for
                    // example "5.1.2600.0" becomes "5.1", and "6.1.7601" becomes "6.1".
                    string osver = System.Environment.OSVersion.Version.ToString().Substring(0, 3);
                    // Both conditions must hold: the version is at least 5.1 and the platform is
                    // Win32NT. For "5.1" this gives 5.1 >= 5.1, so the result is true.
                    isWinXP = (Convert.ToDouble(osver) >= 5.1) &&
                        (System.Environment.OSVersion.Platform.ToString() == "Win32NT");
                }
                // The cast cannot see null here because the block above always assigns a bool.
                return (bool)isWinXP;
            }
        }

        /// <summary>싱글턴 응용 인스턴스 포트.</summary>
        private static int applicationInstancesPort = 0;
        /// <summary>싱글턴 응용 인스턴스 포트.</summary>
        public static int ApplicationInstancesPort
        {
            get
            {
                // Zero is the "not loaded" marker, so a configured value of 0 cannot be cached and
                // the file is read again on every call.
                if (applicationInstancesPort == 0)
                {
                    try
                    {
                        // Any failure, whether a missing file, a missing key or an unparsable
                        // value, falls back to the built-in default. GetDefinition also logs a
                        // LansaRelException before this catch discards it.
                        applicationInstancesPort = int.Parse(GetDefinition("ApplicationInstancesPort"));
                    }
                    catch
                    {
                        // Used when the file, the key or the number is unusable; the same default
                        // is also cached, so the file is not consulted again.
                        applicationInstancesPort = 21000;
                    }
                }
                return applicationInstancesPort;
            }
        }

        /// <summary>중복 문서 허용 여부.</summary>
        private static object allowDuplicateDocument;
        /// <summary>중복 문서 허용 여부.</summary>
        public static bool AllowDuplicateDocument
        {
            get
            {
                // Null means "not loaded"; a boxed bool is stored afterwards, so a configured
                // false is cached like true.
                if (allowDuplicateDocument == null)
                {
                    try
                    {
                        // Convert.ToBoolean accepts "True" or "False" in any letter case, which
                        // matches the value.ToString() text the setter writes.
                        allowDuplicateDocument = Convert.ToBoolean(GetDefinition("AllowDuplicateDocument"));
                    }
                    catch
                    {
                        // The default here is true, unlike DebugMode and LogEnabled, which default
                        // to false.
                        allowDuplicateDocument = true;
                    }
                }
                return (bool)allowDuplicateDocument;
            }
            set
            {
                // The file is written first. If the privilege check or the save throws, the cached
                // field below keeps its old value.
                SetDefinition("AllowDuplicateDocument", value.ToString());
                allowDuplicateDocument = value;
            }
        }

        /// <summary>디버그 모드 여부.</summary>
        private static object debugMode;
        /// <summary>디버그 모드 여부.</summary>
        public static bool DebugMode
        {
            get
            {
                // Same tri-state pattern as AllowDuplicateDocument: null means unread, and a
                // failure caches false.
                if (debugMode == null)
                {
                    try
                    {
                        debugMode = Convert.ToBoolean(GetDefinition("DebugMode"));
                    }
                    catch
                    {
                        debugMode = false;
                    }
                }
                return (bool)debugMode;
            }
            set
            {
                SetDefinition("DebugMode", value.ToString());
                debugMode = value;
            }
        }

        /// <summary>로그 활성화 여부.</summary>
        private static object logEnabled;
        /// <summary>로그 활성화 여부.</summary>
        public static bool LogEnabled
        {
            get
            {
                // Failure to read caches false, so logging stays off until the setter or the file
                // says otherwise.
                if (logEnabled == null)
                {
                    try
                    {
                        logEnabled = Convert.ToBoolean(GetDefinition("LogEnabled"));
                    }
                    catch
                    {
                        logEnabled = false;
                    }
                }
                return (bool)logEnabled;
            }
            set
            {
                SetDefinition("LogEnabled", value.ToString());
                logEnabled = value;
            }
        }

        /// <summary>클라이언트 연결 타임아웃(밀리초).</summary>
        private static int clientTimeOut = 0;
        /// <summary>클라이언트 연결 타임아웃(밀리초).</summary>
        public static int ClientTimeOut
        {
            get
            {
                // Zero marks "not loaded". The default of 100000 ms (100 seconds) applies when the
                // key is missing or not numeric.
                if (clientTimeOut == 0)
                {
                    try
                    {
                        clientTimeOut = Convert.ToInt32(GetDefinition("ClientTimeOut"));
                    }
                    catch
                    {
                        clientTimeOut = 100000;
                    }
                }
                return clientTimeOut;
            }
            set
            {
                SetDefinition("ClientTimeOut", value.ToString());
                clientTimeOut = value;
            }
        }

        /// <summary>클라이언트 연결 재시도 횟수.</summary>
        private static int clientRetryCount = 0;
        /// <summary>클라이언트 연결 재시도 횟수.</summary>
        public static int ClientRetryCount
        {
            get
            {
                // A configured 0 retries cannot be held in the cache; it reads as "not loaded",
                // and a failed read replaces it with the default of 1.
                if (clientRetryCount == 0)
                {
                    try
                    {
                        clientRetryCount = Convert.ToInt32(GetDefinition("ClientRetryCount"));
                    }
                    catch
                    {
                        clientRetryCount = 1;
                    }
                }
                return clientRetryCount;
            }
            set
            {
                SetDefinition("ClientRetryCount", value.ToString());
                clientRetryCount = value;
            }
        }

        /// <summary>클라이언트 채널 포트 범위.</summary>
        private static int[] clientChannelPortRange;
        /// <summary>클라이언트 채널 포트 범위.</summary>
        public static int[] ClientChannelPortRange
        {
            get
            {
                // The range is held as a two-element array, where [0] is the first port and [1] is
                // the last port.
                if (clientChannelPortRange == null)
                {
                    try
                    {
                        // The array is assigned before parsing. If any step below throws, the
                        // catch replaces it, so a half-filled array is never cached.
                        clientChannelPortRange = new int[2];
                        // The text is expected as "first-last", for example "21001-21100" gives
                        // [21001, 21100]. Text without a '-' makes the [1] index below throw, and
                        // so does the catch fallback.
                        clientChannelPortRange[0] = Convert.ToInt32(
                            GetDefinition("ClientChannelPortRange").Split('-')[0]);
                        clientChannelPortRange[1] = Convert.ToInt32(
                            GetDefinition("ClientChannelPortRange").Split('-')[1]);
                        // An empty or reversed range such as "21100-21001" is rejected by
                        // throwing, which sends control to the default below.
                        if (clientChannelPortRange[0] >= clientChannelPortRange[1])
                            throw new ArgumentException();
                    }
                    catch
                    {
                        int begin = 21001;
                        // The width grows with Edition.MaxTerminalConnection. For example, if it
                        // were 10, end = 21001 + 5 * 10 + 20 = 21071.
                        int end = begin + 5 * Edition.MaxTerminalConnection + 20;
                        clientChannelPortRange = new int[] { begin, end };
                    }
                }
                return clientChannelPortRange;
            }
            set
            {
                // The setter writes the same "first-last" form the getter splits, for example
                // {21001, 21100} is stored as "21001-21100".
                SetDefinition("ClientChannelPortRange",
                    value[0] + "-" + value[1]);
                clientChannelPortRange = value;
            }
        }

        /// <summary>파일 전송 타임아웃(밀리초).</summary>
        private static int? fileTransferTimeOut = null;
        /// <summary>파일 전송 타임아웃(밀리초).</summary>
        public static int FileTransferTimeOut
        {
            get
            {
                // A nullable int is used here, so unlike the other numeric settings a configured 0
                // is cached and not re-read. The default is 600000 ms, which is 10 minutes.
                if (fileTransferTimeOut == null)
                {
                    try
                    {
                        fileTransferTimeOut = Convert.ToInt32(GetDefinition("FileTransferTimeOut"));
                    }
                    catch
                    {
                        fileTransferTimeOut = 600000;
                    }
                }
                return (int)fileTransferTimeOut;
            }
            set
            {
                SetDefinition("FileTransferTimeOut", value.ToString());
                fileTransferTimeOut = value;
            }
        }

        /// <summary>멀티캐스트 서비스  식별자. NAT 기능을 가진 라우터들 간에는 IP 
        /// 주소+멀티캐스트 서비스 식별자가 지정될 소스 IP는 보장되지 않으므로 멀티캐스트 
        /// 서비스 식별자를 2차적으로 체크해 클라이언트 패킷인지를 판별한다.</summary>
        private static Guid multicastServiceId = Guid.Empty;
        /// <summary>멀티캐스트 서비스  식별자. NAT 기능을 가진 라우터들 간에는 IP 
        /// 주소+멀티캐스트 서비스 식별자가 지정될 소스 IP는 보장되지 않으므로 멀티캐스트 
        /// 서비스 식별자를 2차적으로 체크해 클라이언트 패킷인지를 판별한다.</summary>
        public static Guid MulticastServiceId
        {
            get
            {
                // The identifier is a fixed constant; it is not read from the configuration file
                // and has no setter.
                if (multicastServiceId == Guid.Empty)
                {
                    multicastServiceId = new Guid("decafbad-baad-baad-baad-decafbaaaaad");
                }
                return multicastServiceId;
            }
        }

        /// <summary>멀티캐스팅 IP.</summary>
        private static string multicastIP = null;
        /// <summary>멀티캐스팅 IP.</summary>
        public static string MulticastIP
        {
            get
            {
                if (multicastIP == null)
                {
                    try
                    {
                        // Any failure to read the key falls back to the built-in multicast group
                        // address below.
                        multicastIP = GetDefinition("MulticastIP");
                    }
                    catch
                    {
                        multicastIP = "226.254.82.220";
                    }
                }
                return multicastIP;
            }
            set
            {
                SetDefinition("MulticastIP", value);
                multicastIP = value;
            }
        }

        /// <summary>멀티캐스팅 서버 포트.</summary>
        private static int multicastServerPort = 0;
        /// <summary>멀티캐스팅 서버 포트.</summary>
        public static int MulticastServerPort
        {
            get
            {
                // Zero marks "not loaded"; the fallback port is 11000, and a configured 0 is
                // re-read on each call.
                if (multicastServerPort == 0)
                {
                    try
                    {
                        multicastServerPort = int.Parse(GetDefinition("MulticastServerPort"));
                    }
                    catch
                    {
                        multicastServerPort = 11000;
                    }
                }
                return multicastServerPort;
            }
            set
            {
                SetDefinition("MulticastServerPort", value.ToString());
                multicastServerPort = value;
            }
        }

        /// <summary>멀티캐스트 클라이언트 타임아웃(밀리초).</summary>
        private static int multicastClientTimeout = 0;
        /// <summary>멀티캐스트 클라이언트 타임아웃(밀리초).</summary>
        public static int MulticastClientTimeout
        {
            get
            {
                // The default of 1000 ms applies when the key is missing or not an integer.
                if (multicastClientTimeout == 0)
                {
                    try
                    {
                        multicastClientTimeout = int.Parse(GetDefinition("MulticastClientTimeout"));
                    }
                    catch
                    {
                        multicastClientTimeout = 1000;
                    }
                }
                return multicastClientTimeout;
            }
            set
            {
                SetDefinition("MulticastClientTimeout", value.ToString());
                multicastClientTimeout = value;
            }
        }

        /// <summary>멀티캐스트 패킷 TTL.</summary>
        private static int multicastPacketTTL = 0;
        /// <summary>멀티캐스트 패킷 TTL.</summary>
        public static int MulticastPacketTTL
        {
            get
            {
                // A TTL of 0 cannot be cached because 0 is the "not loaded" marker; the fallback
                // TTL is 3.
                if (multicastPacketTTL == 0)
                {
                    try
                    {
                        multicastPacketTTL = int.Parse(GetDefinition("MulticastPacketTTL"));
                    }
                    catch
                    {
                        multicastPacketTTL = 3;
                    }
                }
                return multicastPacketTTL;
            }
            set
            {
                SetDefinition("MulticastPacketTTL", value.ToString());
                multicastPacketTTL = value;
            }
        }

        /// <summary>문서 속성 필드의 최대 길이.</summary>
        public static int MaxPropertyValueLength
        {
            get { return 4000; }
        }

        /// <summary>답장 최대 길이.</summary>
        public static int MaxCommentLength
        {
            get { return 1024; }
        }

        /// <summary>데이터베이스 질의 타임아웃(초).</summary>
        private static int queryTimeout = 0;
        /// <summary>데이터베이스 질의 타임아웃(초).</summary>
        public static int QueryTimeout
        {
            get
            {
                // The value is in seconds, not milliseconds as for the client timeouts; the
                // default is 120 seconds. The property has no setter, so it is changed only
                // through the file.
                if (queryTimeout == 0)
                {
                    try
                    {
                        queryTimeout = int.Parse(GetDefinition("DatabaseQueryTimeout"));
                    }
                    catch
                    {
                        queryTimeout = 120;
                    }
                }
                return queryTimeout;
            }
        }

        /// <summary>엔터프라이즈용 IIS 가상 루트 이름.</summary>
        private static string defaultEnterpriseWebRoot;
        /// <summary>엔터프라이즈용 IIS 가상 루트 이름.</summary>
        public static string DefaultEnterpriseWebRoot
        {
            get
            {
                // This root and the two below are read-only; each falls back to a fixed virtual
                // directory name when the key is missing.
                if (defaultEnterpriseWebRoot == null)
                {
                    try
                    {
                        defaultEnterpriseWebRoot = GetDefinition("DefaultEnterpriseWebRoot");
                    }
                    catch
                    {
                        defaultEnterpriseWebRoot = "/LansaRel Enterprise 2008/";
                    }
                }
                return defaultEnterpriseWebRoot;
            }
        }

        /// <summary>엔터프라이즈 라이선스 서버용 IIS 가상 루트 이름.</summary>
        private static string defaultEnterpriseLicenseRoot;
        /// <summary>엔터프라이즈 라이선스 서버용 IIS 가상 루트 이름.</summary>
        public static string DefaultEnterpriseLicenseRoot
        {
            get
            {
                if (defaultEnterpriseLicenseRoot == null)
                {
                    try
                    {
                        defaultEnterpriseLicenseRoot = GetDefinition("DefaultEnterpriseLicenseRoot");
                    }
                    catch
                    {
                        defaultEnterpriseLicenseRoot = "/LansaRel License/";
                    }
                }
                return defaultEnterpriseLicenseRoot;
            }
        }

        /// <summary>프로페셔널용 IIS 가상 루트 이름.</summary>
        private static string defaultProfessionalWebRoot;
        /// <summary>프로페셔널용 IIS 가상 루트 이름.</summary>
        public static string DefaultProfessionalWebRoot
        {
            get
            {
                if (defaultProfessionalWebRoot == null)
                {
                    try
                    {
                        defaultProfessionalWebRoot = GetDefinition("DefaultProfessionalWebRoot");
                    }
                    catch
                    {
                        defaultProfessionalWebRoot = "/LansaRel Professional 2008/";
                    }
                }
                return defaultProfessionalWebRoot;
            }
        }

        /// <summary>엔터프라이즈용 피어 웹포트.</summary>
        private static int defaultEnterprisePort = 0;
        /// <summary>엔터프라이즈용 피어 웹포트.</summary>
        public static int DefaultEnterprisePort
        {
            get
            {
                // Zero marks "not loaded"; the enterprise default is port 80 and the professional
                // default is 1121.
                if (defaultEnterprisePort == 0)
                {
                    try
                    {
                        defaultEnterprisePort = int.Parse(GetDefinition("DefaultEnterprisePort"));
                    }
                    catch
                    {
                        defaultEnterprisePort = 80;
                    }
                }
                return defaultEnterprisePort;
            }
        }

        /// <summary>프로페셔널용 피어 웹포트.</summary>
        private static int defaultProfessionalPort = 0;
        /// <summary>프로페셔널용 피어 웹포트.</summary>
        public static int DefaultProfessionalPort
        {
            get
            {
                if (defaultProfessionalPort == 0)
                {
                    try
                    {
                        defaultProfessionalPort = int.Parse(GetDefinition("DefaultProfessionalPort"));
                    }
                    catch
                    {
                        defaultProfessionalPort = 1121;
                    }
                }
                return defaultProfessionalPort;
            }
        }

        #region Path relative
        /// <summary>설치 폴더 경로 및 LansaRel 폴더 내 환경 경로.</summary>
        public class Path
        {
            /// <summary>설치 폴더 경로.</summary>
            private static string root;
            /// <summary>설치 폴더 경로.</summary>
            public static string Root
            {
                get
                {
                    // Root is resolved once. Every folder and file path in this class is built on
                    // it, so it always ends with a backslash.
                    if (root == null)
                    {
                        try
                        {
                            // If the key is absent, OpenSubKey returns null and the next line
                            // throws. The empty catch then leaves root null, and the null
                            // concatenates as an empty string in the file check below.
                            RegistryKey regKeyPathCode = Registry.LocalMachine.OpenSubKey(
                                @"Software\TORTEZA\LansaRel\InstallRoot");
                            // A missing Path value yields "", which the next line turns into "\",
                            // and that fails the file check.
                            root = regKeyPathCode.GetValue("Path", "").ToString();
                            regKeyPathCode.Close();
                            // The path is normalised to exactly one trailing backslash, for
                            // example "C:\App" and "C:\App\\" both become "C:\App\".
                            root = root.TrimEnd('\\') + '\\';
                        }
                        catch { }
                        // If the registry path is missing or does not contain
                        // bin\LansaRel.Core.dll, the root falls back to the parent of the folder
                        // holding this assembly. The file check is case-insensitive on Windows, so
                        // "bin" here matches "Bin\" used by the Bin property.
                        if (!System.IO.File.Exists(root + @"\bin\LansaRel.Core.dll"))
                            root = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(new Uri(Assembly
                                .GetExecutingAssembly().CodeBase).LocalPath))
                                + @"\";
                    }
                    return root;
                }
            }

            /// <summary>프로그램 디렉토리.</summary>
            public static string Bin
            {
                // Because Root ends with '\', the derived paths join without extra separators, for
                // example "C:\App\" gives "C:\App\Bin\".
                get { return Root + @"Bin\"; }
            }

            /// <summary>설정 디렉토리.</summary>
            public static string Config
            {
                get { return Root + @"Config\"; }
            }

            /// <summary>드라이버 디렉토리.</summary>
            public static string Drivers
            {
                get { return Root + @"Drivers\"; }
            }

            /// <summary>LansaRel Ico 경로.</summary>
            public static string Icon
            {
                get { return Root + @"Ico\"; }
            }

            /// <summary>LansaRel 로그 경로.</summary>
            public static string Log
            {
                get { return Root + @"Log\"; }
            }

            /// <summary>LansaRel 도움말 경로.</summary>
            public static string Help
            {
                get { return Root + @"Help\"; }
            }

            /// <summary>LansaRel 설정 파일.</summary>
            public static string LansaRelConfigFile
            {
                // This is the file behind every GetDefinition and SetDefinition call, for example
                // "C:\App\Config\LansaRel.config".
                get { return Config + "LansaRel.config"; }
            }

            /// <summary>LansaRel 발행 클라이언트 설정 파일.</summary>
            public static string PublishingClientConfigFile
            {
                get { return Config + "LansaRel.Publishing.Client.config"; }
            }

            /// <summary>FsHost.exe 경로.</summary>
            public static string FsHost
            {
                // Built on Bin, so it inherits the same Root resolution.
                get { return Bin + "fshost.exe"; }
            }
        }
        #endregion

        #region Config relative
        /// <summary>설정값을 획득한다.</summary>
        /// <param name="key">설정 키.</param>        
        private static string GetDefinition(string key)
        {
            // The ConfigXmlFile is created once and shared with SetDefinition, so a value written
            // by a setter is visible to later reads.
            if (cxFile == null) cxFile = new ConfigXmlFile(Path.LansaRelConfigFile);
            // A missing key or any other failure from the indexer is rethrown as a
            // LansaRelException. Its constructor writes a log entry, and the property getters then
            // catch it and use their defaults.
            try { return cxFile[key]; }
            catch (Exception e)
            {
                throw new LansaRelException(RC.Messages.InvalidGlobalDef, e);
            }
        }

        /// <summary>설정값을 설정한다.</summary>
        /// <param name="key">설정 키.</param>        
        /// <param name="value">설정값.</param>
        private static void SetDefinition(string key, string value)
        {
            // The check runs before the file is opened or changed, so if it throws, nothing is
            // written.
            Configuration.CheckRole_Privilege(null);
            // The file may be created here if no getter has read a setting yet.
            if (cxFile == null) cxFile = new ConfigXmlFile(Path.LansaRelConfigFile);
            cxFile[key] = value;
            // The change is saved to disk immediately on every set; there is no batching of
            // several changes.
            cxFile.Save();
        }

        /// <summary>파일 기반 설정값 관리자.</summary>
        private static ConfigXmlFile cxFile;
        #endregion
    }

    /// <summary>AppDomain 간 웹서비스 자료를 공유할 때 사용하는 객체.</summary>
    public class NameValueCache : MarshalByRefObject
    {
        /// <summary>저장소.</summary>
        private System.Collections.Hashtable accountHash = new System.Collections.Hashtable();
        
        /// <summary>응용 경계 내 비 자동갱신 클라이언트.</summary>
        public NameValueCache() { }
        
        /// <summary>비 자동갱신으로 설정.</summary>
        /// <returns>null.</returns>
        public override object InitializeLifetimeService() { return null; }            

        /// <summary>키에 대한 값을 찾는다.</summary>
        /// <param name="name">키.</param>
        /// <returns>값.</returns>
        public string GetValue(string name)
        {
            // Returns null both for an unknown key and for a key whose stored value is null,
            // because ToString on null throws and the catch swallows it.
            try
            {
                // A null name makes Contains throw ArgumentNullException, which also ends in the
                // null return.
                if (accountHash.Contains(name))
                    return accountHash[name].ToString();
            }
            catch { }
            return null;
        }

        /// <summary>키/값을 등록한다.</summary>
        /// <param name="name">키.</param>
        /// <param name="data">값.</param>
        public void SetValue(string name, string data)
        {
            try
            {
                // The Hashtable indexer adds a new key or overwrites an existing one. A null name
                // throws, and the exception is silently ignored.
                accountHash[name] = data;
            }
            catch { }
        }

        /// <summary>키/값을 제거한다.</summary>
        /// <param name="name">키.</param>
        public void RemoveValue(string name)
        {
            try
            {
                // Removing an unknown key does nothing. A null name throws, and the exception is
                // swallowed.
                accountHash.Remove(name);
            }
            catch { }
        }
    }
}
