using System.Collections.Generic;
using Gnss.Greis;
using NetInterfaces;

namespace Gnss.RcModels
    {
    /// <summary>
    /// Model specific receiver properties and command packs.
    /// </summary>
    public interface ISpecificModel
        {
        /// <summary>
        /// Gets the model properties.
        /// </summary>
        RcModelProperties Properties { get; }

        /// <summary>
        /// Gets the model.
        /// </summary>
        RcModel Model { get; }

        /// <summary>
        /// Gets the vendor.
        /// </summary>
        string Vendor { get; }

        /// <summary>
        /// Gets or sets the board.
        /// </summary>
        string Board { get; set; }

        /// <summary>
        /// Updates the communication interfaces from the replies.
        /// </summary>
        /// <param name="elements">The replies.</param>
        void UpdateCommunInterfaces(IGreisReply[] elements);

        /// <summary>
        /// Gets the info params packet.
        /// </summary>
        GreisCommand[] ParamInfoDataPacket { get; }

        /// <summary>
        /// Gets the static info packet.
        /// </summary>
        GreisCommand[] StaticInfoPacket { get; }

        /// <summary>
        /// Gets the devices packet.
        /// </summary>
        GreisCommand[] DevicesSendPack { get; }

        /// <summary>
        /// Gets the communication interfaces.
        /// </summary>
        IEnumerable<RcCommunInerface> CommunInerfaces { get; }

        /// <summary>
        /// Gets the daisy chain on packet.
        /// </summary>
        GreisCommand[] GetDaisyChainOnPack(string port, string modemDriver, string term);

        /// <summary>
        /// Gets the daisy chain off packet.
        /// </summary>
        GreisCommand[] GetDaisyChainOffPack(string port, string modemDriver, string term);

        /// <summary>
        /// Gets the compass packet.
        /// </summary>
        GreisCommand[] CompassSendPack { get; }

        /// <summary>
        /// Gets the levels packet.
        /// </summary>
        GreisCommand[] LevelsSendPack { get; }

        /// <summary>
        /// Gets the gyro packet.
        /// </summary>
        GreisCommand[] GyroSendPack { get; }

        /// <summary>
        /// Gets the IMU packet.
        /// </summary>
        GreisCommand[] ImuSendPack { get; }

        /// <summary>
        /// Gets the duo baseline packet.
        /// </summary>
        GreisCommand[] DuoBaselineSendPack { get; }

        /// <summary>
        /// Model-level hardware flags; IRcModel exposes matching properties of the same name, and
        /// SetBoardProps copies them onto the receiver object.
        /// </summary>
        bool HasModem { get; }

        /// <summary>
        /// Separate from HasModem, so a model can have a modem without a known modem driver, or the
        /// reverse.
        /// </summary>
        bool HasModemDriver { get; }

        /// <summary>
        /// Negative flag: true means the model has no file system, so file list and recording calls
        /// have nothing to read.
        /// </summary>
        bool NotHasFs { get; }

        /// <summary>
        /// Settable, unlike most flags here, because the receiver replies can change it after the
        /// model is chosen.
        /// </summary>
        bool IsMultiAnt { get; set; }

        /// <summary>
        /// Settable so IRcModel.SetDuo can switch the model to the two-antenna form at run time.
        /// </summary>
        bool IsDuo { get; set; }

        /// <summary>
        /// Settable so IRcModel.SetQua can switch the model to the four-antenna form at run time.
        /// </summary>
        bool IsQuatro { get; set; }

        /// <summary>
        /// Selects the Sigma pairing path; IRcModel has a separate BltSigmaPairedAsync for it.
        /// </summary>
        bool IsSigmaPair { get; }

        /// <summary>
        /// Gets the spectrum init packet.
        /// </summary>
        GreisCommand[] SpectrumInitPack { get; }

        /// <summary>
        /// Gets the spectrum statistic packet.
        /// </summary>
        GreisCommand[] SpectrumStatisticPack { get; }

        /// <summary>
        /// Static capability from the model; IRcModel.CheckHasCompass asks the receiver itself and
        /// may give a different answer.
        /// </summary>
        bool HasCompass { get; }

        /// <summary>
        /// Static capability; CheckHasLevels asks the receiver for the live answer.
        /// </summary>
        bool HasLevels { get; }

        /// <summary>
        /// Having levels does not imply they can be calibrated; both flags must be checked.
        /// </summary>
        bool CanLevelsCalibrate { get; }

        /// <summary>
        /// Part number string of the board, exposed unchanged through IRcModel.PartNumber.
        /// </summary>
        string PartNumber { get; }

        /// <summary>
        /// Static capability; CheckHasGyro asks the receiver for the live answer.
        /// </summary>
        bool HasGyro { get; }

        /// <summary>
        /// Static capability; CheckHasImu asks the receiver for the live answer.
        /// </summary>
        bool HasImu { get; }

        /// <summary>
        /// Having an IMU does not imply it can be calibrated; both flags must be checked.
        /// </summary>
        bool CanCalibImu { get; }

        /// <summary>
        /// Baseline support, read with BlCalibState values.
        /// </summary>
        bool HasBl { get; }

        /// <summary>
        /// Settable, because IRcModel.SetNewSpec switches the spectrum protocol after the model is
        /// chosen.
        /// </summary>
        bool IsNewSpectrum { get; set; }

        /// <summary>
        /// Gates the AGC queries on IRcModel.
        /// </summary>
        bool HasAgc { get; }

        /// <summary>
        /// Value used when checking a calibration matrix; exposed unchanged as
        /// IRcModel.CalibMatrixCheck.
        /// </summary>
        float CalibMatrixCheck { get; }

        /// <summary>
        /// Exposed unchanged as IRcModel.IsLinux.
        /// </summary>
        bool IsLinux { get; }

        /// <summary>
        /// Gets the internal radio drivers.
        /// </summary>
        char[] InternalRadios { get; }

        /// <summary>
        /// Gets the internal GSM driver.
        /// </summary>
        char InternalGsm { get; }

        /// <summary>
        /// Driver presence is kept apart from HasImu, so a model may report the device without the
        /// driver.
        /// </summary>
        bool HasImuDriver { get; }

        /// <summary>
        /// Driver presence is kept apart from HasCompass, so a model may report the device without
        /// the driver.
        /// </summary>
        bool HasMagDriver { get; }

        /// <summary>
        /// Gets the epoch messages.
        /// </summary>
        GreisCommand[] EpochMessages();

        /// <summary>
        /// Gets the dm epoch messages.
        /// </summary>
        GreisCommand[] DmEpochMessages();

        /// <summary>
        /// Checks whether the driver is a GSM modem.
        /// </summary>
        bool IsGsmModem(char driver);

        /// <summary>
        /// Checks whether the driver is an internal radio.
        /// </summary>
        bool IsInternalRadio(char driver);

        /// <summary>
        /// Exposed through IRcModel.IsReady, which reports whether all start parameters have been
        /// read.
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        /// Settable text kept as it stands; it is filled after the model object is created.
        /// </summary>
        string Asiq { get; set; }
        }

    /// <summary>
    /// Members take implicit values from their order, starting at 0 with Tr1. Inserting or
    /// reordering a member shifts the number of every member after it, so stored or compared
    /// numbers would then point at a different model.
    /// </summary>
    public enum RcModel
        {
        Tr1,
        Tr4,
        Sigma,
        JLink,
        Alpha,
        Alpha2,
        GisMo,
        Delta,
        TrVs,
        TrNt,
        Oem,
        /// <summary>
        /// Unknown sits in the middle, not at the end, so it is neither the default value nor a
        /// bound for the known models; models from Tr2 on come after it.
        /// </summary>
        Unknown,
        Tr2,
        TrLs,
        TrLs2,
        Tr1M,
        Tr3,
        Omega,
        Tre3L,
        Tre3S,
        Tr_SL4,
        TrLs4,
        DeltaS,
        Tr3S,
        Tr2S,      
        McAnt,
        RsS,
        TreDuoImu,
        Tr3Nr,
        Sigma_S,
        Tr1Mp,
        Tr3sDuo,
        Sigma_DMI,
        Delta_DMI,
        Delta3S,
        Tre3SM,
        TreDiHda,
        Ag,
        Tr3Si,
        PulserOne,
        TrDiHda,
        DeltaSm,
        Taunus,
        AT2,
        R2,
        Modem6Ardu,
        ArduRTK
        }
    }
