namespace Utilities
{
    public class Constants
    {
        public const string AppPath = "DRAVIRIX NET";

        public const string LogPath = "DRAVIRIX NET\\Logs";

        #region SQLite connect data

        /// <summary>
        /// The column order must match the Antenna properties marked with the Db attribute.
        /// </summary>
        public const string AntennasOrderedSelectQuery = "Select Id, Radius, MeasurePointHeight from tab_Antennas ORDER BY Id";
        public const string AntennasSelectQuery = "Select Id, Radius, MeasurePointHeight from tab_Antennas";
        public const string AntennasTableName = "tab_Antennas";

        /// <summary>
        /// Format string; {0} takes the database file path.
        /// </summary>
        public const string SqLiteConnectString = "Data Source={0};Version=3;";

        public const string ConnectionsTableName = "Connections";
        public const string ConnectionsSelectQuery = @"SELECT * FROM [Connections]";

        #endregion SQLite connect data
 
        #region Modem

        /// <summary>
        /// Modem ids compared as strings, so their exact spelling matters.
        /// </summary>
        public static readonly string[] FhModem = { "41", "51", "80", "81", "82", "138" };
        public static readonly string UhfFhModem = "111";

        #endregion Modem

        /// <summary>
        /// Datum codes the receiver accepts, one per line, "USER" first; the same list as in
        /// ParametersBuilder's DatumHelper.
        /// </summary>
        public const string Datums =
@"USER
P90
W84
W72
ADI-M
ADI-E
ADI-F
ADI-A
ADI-C
ADI-D
ADI-B
AFG
ARF-M
ARF-A
ARF-H
ARF-B
ARF-C
ARF-D
ARF-E
ARF-F
ARF-G
ARS-M
ARS-A
ARS-B
PHA
BID
CAP
CGE
DAL
EUR_F
EUR_T
LEH
LIB
MAS
MER
MIN-A
MIN-B
MPO
NSD
OEG
PTB
PTN
SCK
SRL
VOR
AIN-A
AIN-B
BAT
EUR-H
HKD
HTN
IND-B
IND-I
INF-A
ING-A
ING-B
INH-A
IDN
KAN
KEA
NAH-A
NAH-B
NAH-C
FAH
QAT
SOA
TIL
TOY-M
TOY-A
TOY-B
TOY-C
AUA
AUG
EST
EUR-M
EUR-A
EUR-E
EUR-G
EUR-K
EUR-B
EUR-I
EUR-J
EUR-L
EUR-C
EUR-D
EUS
HJO
IRL
OGB-M
OGB-A
OGB-B
OGB-C
OGB-D
MOD
SPK-A
SPK-B
SPK-C
SPK-D
SPK-E
SPK-F
SPK-G
SPK-0
CCD
CAC
NAS-C
NAS-B
NAS-A
NAS-D
NAS-V
NAS-W
NAS-Q
NAS-R
NAS-E
NAS-F
NAS-G
NAS-H
NAS-I
NAS-J
NAS-O
NAS-P
NAS-N
NAS-T
NAS-U
NAS-L
NAR-A
NAR-E
NAR-B
NAR-C
NAR-H
NAR-D
BOO
CAI
CHU
COA
PRP-M
PRP-A
PRP-B
PRP-C
PRP-D
PRP-E
PRP-F
PRP-G
PRP-H
HIT
SAN-M
SAN-A
SAN-B
SAN-C
SAN-D
SAN-E
SAN-F
SAN-J
SAN-G
SAN-H
SAN-I
SAN-K
SAN-L
ZAN
AIA
ASC
SHB
BER
DID
FOT
GRA
ISG
LCF
ASM
NAP
FLO
PLN
POS
PUR
QUO
SAO
SAP
SGM
TDC
ANO
GAA
IST
KEG
MIK
REU
AMA
ATF
TRN
ASQ
IBE
CAO
CHI
GIZ
EAS
GEO
GUA
DOB
JOH
KUS
LUZ-A
LUZ-B
MID
OHA-M
OHA-A
OHA-B
OHA-C
OHA-D
PIT
SAE
MVS
ENW
WAK
BUR
CAZ
EUR-S
GSE
HEN
HER
IND-P
PUK
TAN
VOI
YAC";
    }
}
