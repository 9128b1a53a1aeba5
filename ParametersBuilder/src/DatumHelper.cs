/*
 * Keeps a fixed list of datum identifiers and places a container's controls into a WPF element
 * tree. GetDatumIds splits the embedded text into a list. ParSearchControls takes the container's
 * controls and passes them through ControlContainer.ReplaceControls with the two strings. It then
 * puts each resulting control into the ContentPresenter that has a matching name under root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ParametersBuilder
{
    public class DatumHelper
    {
        /// <summary>
        /// One identifier per line; GetDatumIds keeps this order, so "USER" is always the first
        /// entry.
        /// </summary>
        internal const string Datums =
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




        public static List<object> ParSearchControls(FrameworkElement root, IControlContainer container, string s, string s1)
        {
            var ret = new List<object>();

            var controls = container.GetControls();
            var realControls = ControlContainer.ReplaceControls(controls, s, s1);
            foreach (var pair in realControls)
            {
                // The key is looked up with "/" and "&" replaced by "_", so a key "A/B&C" is
                // searched as "A_B_C".
                var nm = pair.Key.Replace("/", "_");
                nm = nm.Replace("&", "_");
                var o = root.FindName(nm);
                // Only names that resolve to a ContentPresenter receive their control and are
                // returned; names that are missing or point to another element type are skipped.
                if (o is ContentPresenter cp)
                {
                    cp.Content = pair.Value;
                    ret.Add(pair.Value);
                }
            }
            return ret;
        }

        public static List<string> GetDatumIds()
        {
            // Splitting on both "\r\n" and "\n" handles either line ending in the verbatim
            // literal, and RemoveEmptyEntries drops blank lines.
            var ret = Datums.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            return ret.ToList();
        }

    }
}
