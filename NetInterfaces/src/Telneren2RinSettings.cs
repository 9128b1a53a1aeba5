/*
 * Holds the default settings for the telneren2rin converter and has no methods: all its state is
 * property values set by initializers when an instance is constructed. It overrides three virtual
 * properties of RinexSettings (CommandLine, RinexVersion and Convertor), so code that holds the
 * object through a RinexSettings reference reads these values. C# runs a derived class's
 * initializers before the base constructor, so even a virtual read made during base construction
 * returns these defaults. RinexVersions and RinexTooltip are extra read-mostly data for a caller
 * to show. Nothing in the class checks that RinexVersion stays within RinexVersions after a caller
 * sets it, and nothing joins the tooltip's switches into CommandLine.
 */
namespace NetInterfaces
{
    /// <summary>
    /// Settings for running telneren2rin.exe, the converter from receiver data files to RINEX;
    /// Convertor, RinexVersion and CommandLine override the base settings so a RinexSettings
    /// reference picks up these defaults.
    /// </summary>
    public class Telneren2RinSettings : RinexSettings
    {
        /// <summary>
        /// Starts empty rather than null, so extra switches can be appended to it without a null
        /// check.
        /// </summary>
        public override string CommandLine
        {
            // The getter returns the stored string unchanged. It adds nothing from RinexVersion,
            // Convertor or the tooltip switches, so the value holds only what callers have
            // assigned or appended. For example, a fresh instance that has " -G" appended once
            // returns exactly " -G", with no version or output switches added.
            get;
            // The setter stores any value without checks, including null, and assigning null drops
            // the empty default. After that, string concatenation still works because C# treats a
            // null operand of + as empty: null + " -G" gives " -G". A string method call such as
            // Trim on the null value would throw instead.
            set;
        } = "";

        /// <summary>
        /// Only outside code in this assembly can replace the list; callers elsewhere read it, e.g.
        /// to fill a version picker.
        /// </summary>
        public string[]
            RinexVersions
        { get; internal set; } =
                new string[] { "2.00", "2.10", "2.11", "2.12", "3.00", "3.01", "3.02", "3.03", "3.04" };

        /// <summary>
        /// The default must be one of the RinexVersions entries, or a picker bound to that list
        /// shows no selection.
        /// </summary>
        public override string RinexVersion
        { get; set; } = "3.02";

        /// <summary>
        /// Only the executable name is stored, so the program is found by the normal process search
        /// rules unless a caller adds a path.
        /// </summary>
        public override string Convertor
        { get; set; } = Constants.Telneren2Rin;

        /// <summary>
        /// Help text listing the converter's switches, each in a short dash form and a slash form.
        /// It is display text only and is not parsed to build CommandLine.
        /// </summary>
        public string RinexTooltip { get; private set; } = "\r\n" +
            "    -o          /o=outdirname      - Output directory\r\n" +
            "    --of        /of=filename       - Output file name(without extension)\r\n" +
            "    -G          /G                 - Exclude all GPS SVs\r\n" +
            "    -R          /R                 - Exclude all GLONASS SVs\r\n" +
            "    -W          /W                 - Exclude all SBAS SVs\r\n" +
            "    -E          /E                 - Exclude all Galileo SVs\r\n" +
            "    -C          /C                 - Exclude all COMPASS SVs\r\n" +
            "    -J          /J                 - Exclude all QZSS SVs\r\n" +
            "    -I          /I                 - Exclude all IRNSS SVs\r\n" +
            "    --iG        /iG                - Include only GPS SVs\r\n" +
            "    --iR        /iR                - Include only GLONASS SVs\r\n" +
            "    --iW        /iW                - Include only SBAS SVs\r\n" +
            "    --iE        /iE                - Include only Galileo SVs\r\n" +
            "    --iC        /iC                - Include only COMPASS SVs\r\n" +
            "    --iJ        /iJ                - Include only QZSS SVs\r\n" +
            "    --iI        /iI                - Include only IRNSS SVs\r\n" +
            "    -g          /g=1,4,6,17        - Exclude given GPS SVs\r\n" +
            "    -r          /r=1,4,6,17        - Exclude given GLONASS SVs\r\n" +
            "    -w          /w=1,4,6,17        - Exclude given SBAS SVs\r\n" +
            "    -e          /e=1,4,6,17        - Exclude given Galileo SVs\r\n" +
            "    -c          /c=1,4,6,17        - Exclude given COMPASS SVs\r\n" +
            "    -j          /j=1,4,6,17        - Exclude given QZSS SVs\r\n" +
            "    -i          /i=1,4,6,17        - Exclude given IRNSS SVs\r\n" +
            "    -b          /b=P1,D?,?5        - Exclude given observations for all systems\r\n" +
            "    --bg        /bg=P1,D?,?5       - Exclude given observations for GPS\r\n" +
            "    --br        /br=P1,D?,?5       - Exclude given observations for GLONASS\r\n" +
            "    --bw        /bw=P1,D?,?5       - Exclude given observations for SBAS\r\n" +
            "    --be        /be=P1,D?,?5       - Exclude given observations for Galileo\r\n" +
            "    --bc        /bc=P2,D?,?5       - Exclude given observations for COMPASS\r\n" +
            "    --bj        /bj=P1,D?,?5       - Exclude given observations for QZSS\r\n" +
            "    --bi        /bi=P1,D?,?5       - Exclude given observations for IRNSS\r\n" +
            "    --dinav     /dinav             - disable GALILEO I/NAV message\r\n" +
            "    --dfnav     /dfnav             - disable GALILEO F/NAV message\r\n" +
            "    --st        /st=dd_mm_yy_hh_mm_ss - Start time\r\n" +
            "    --ft        /ft=dd_mm_yy_hh_mm_ss - Final time\r\n" +
            "    --dt        /dt=n              - Only epoch that multiple of n(msec) will\r\n" +
            "               be written\r\n" +
            "    --hr        /hr                - Split file hourly\r\n" +
            "    --opus      /opus              - OPUS and AUSPOS compatible\r\n" +
            "    --fd        /fd                - Disable free events\r\n" +
            "    --ke        /ke                - Enable known free events\r\n" +
            "    --do        /do                - Disable occupations\r\n" +
            "    --cd        /cd                - Disable clock offset\r\n" +
            "    --lz        /lz                - Add leading zeros to svn\r\n" +
            "    --ca        /ca                - Use CA phase and Doppler instead of L1 and\r\n" +
            "                D1(2.10 and 2.11 versions only)\r\n" +
            "    --sm        /sm                - Smoothed pseudoranges\r\n" +
            "    --rn        /rn                - Use RINEX naming convention\r\n" +
            "    --wn        /wn                - Use graphic interface. All other keys will\r\n" +
            "                be ignored\r\n" +
            "    --OB        /OB=OBSERVER       - Observer\r\n" +
            "    --AG        /AG=AGENCY         - Agency\r\n" +
            "    --RB        /RB=RUNBY          - Run by\r\n" +
            "    --RN        /RN=RCVNUM         - Receiver #\r\n" +
            "    --RT        /RT=RCVTYP         - Receiver type\r\n" +
            "    --MN        /MN=MARKER         - Marker name\r\n" +
            "    --MB        /MB=NUMBER         - Marker number\r\n" +
            "    --CC        /CC=COUNTRY        - Country code\r\n" +
            "    --AN        /AN=ANTNUM         - Antenna #\r\n" +
            "    --AT        /AT=ANTTYP         - Antenna type\r\n" +
            "    --AH        /AH=AntennaHeight  - AntennaHeight\r\n" +
            "    --DH        /DH=DeltaH         - AntennaDeltaH\r\n" +
            "    --DE        /DE=DeltaE         - AntennaDeltaE\r\n" +
            "    --DN        /DN=DeltaN         - AntennaDeltaN\r\n" +
            "    -X          --X=ApproxX        - Approximate X position\r\n" +
            "    -Y          --Y=ApproxX        - Approximate Y position\r\n" +
            "    -Z          --Z=ApproxX        - Approximate Z position\r\n" +
            "    --aref      /aref              - Get antenna parameters from /par/ref\r\n" +
            "    --ad        /ad=filename       - Antenna database file\r\n" +
            "    --e075      /e075              - Old GALILEO short message offset\r\n" +
            "    --bd        /bd                - Fix wrong date\r\n" +
            "    --tb        /tb                - Don't suppress trailing blanks\r\n" +
            "    --nonav     /nonav             - Don't export ephemeris files\r\n" +
            "    --navonly   /navonly         - Don't export observations\r\n" +
            "    --info      /info              - Just info(other keys do not work)\r\n" +
            "    --rtcm      /rtcm              - Import rtcm stream\r\n" +
            "    --wk        /wk=dd_mm_yy(Correct day of mesreuments) - Fix problem 2033 \r\n" +
            "    --RD        /RD=dd_mm_yy(Correct[RD] message) - Fix rollover problem\r\n" +
            "    --fv        /fv=FirmvareVersion- force the firmvare version\r\n" +
            "    --33        /33                - Fix problem 2033 (use with files collected\r\n" +
            "                on GPS week 1747)\r\n" +
            "    --nodup     /nodup             - suppress duplicate epochs";
    }
}
