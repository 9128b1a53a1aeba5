/*
 * Presents one ISpecificModel built from two delegates. specificModel answers model-level
 * questions: vendor, modems, communication interfaces, daisy-chain packs, part number and spectrum
 * style. specificBoard answers board-level ones: info and epoch packets, compass, levels, IMU,
 * gyro and antenna layout. Derived decorators set both fields in their constructors, sometimes to
 * the same object, and may replace specificBoard once a board name arrives through Board. A null
 * delegate is tolerated: reference results come back null, flags false, CalibMatrixCheck 0 and
 * InternalGsm '\0', and setters on a missing delegate do nothing.
 */
using Gnss.Greis;
using System.Collections.Generic;
using Gnss.Greis.FromCu;
using NetInterfaces;

namespace Gnss.RcModels
{
    abstract class AbstractDmiDecorator : ISpecificModel
    {
        /// <summary>
        /// Source of model-level answers, assigned by each subclass constructor.
        /// </summary>
        protected ISpecificModel specificModel;
        /// <summary>
        /// Source of board-level answers; a derived Board setter can swap it for a board-specific
        /// object while specificModel stays put.
        /// </summary>
        protected ISpecificModel specificBoard;

        /// <summary>
        /// Abstract so each decorator decides how a board name changes the delegates and when
        /// IsReady becomes true.
        /// </summary>
        public abstract string Board { get; set; }

        /// <summary>
        /// Nothing in this class sets it; derived Board setters turn it on after applying a board
        /// name.
        /// </summary>
        public bool IsReady { get; set; }

        public string Asiq { get; set; }

        /// <summary>
        /// Comes only from Asiq and not from either delegate, and is true only for the exact string
        /// "T28"; a null Asiq gives false.
        /// </summary>
        public bool IsLinux => Asiq == "T28";
        /// <summary>
        /// Falls back to RcModel.Unknown when no model delegate is set.
        /// </summary>
        public RcModel Model => specificModel?.Model ?? RcModel.Unknown;
        public RcModelProperties Properties => specificModel?.Properties;
        public string Vendor => specificModel?.Vendor;
        public GreisCommand[] DevicesSendPack => specificModel?.DevicesSendPack;
        public IEnumerable<RcCommunInerface> CommunInerfaces => specificModel?.CommunInerfaces;
        /// <summary>
        /// The &amp;&amp; form turns a missing delegate into false, the same result IsGsmModem gets
        /// with ?. and ?? false.
        /// </summary>
        public bool HasModem => specificModel != null && specificModel.HasModem;
        public bool HasModemDriver => specificModel != null && specificModel.HasModemDriver;
        public bool NotHasFs => specificModel != null && specificModel.NotHasFs;
        public bool IsSigmaPair => specificModel != null && specificModel.IsSigmaPair;
        public GreisCommand[] GetDaisyChainOffPack(string port, string modemDriver, string term)
        {
            return specificModel?.GetDaisyChainOffPack(port, modemDriver, term);
        }

        public GreisCommand[] GetDaisyChainOnPack(string port, string modemDriver, string term)
        {
            return specificModel?.GetDaisyChainOnPack(port, modemDriver, term);
        }

        public bool IsGsmModem(char driver)
        {
            return specificModel?.IsGsmModem(driver) ?? false;
        }

        public bool IsInternalRadio(char driver)
        {
            return specificModel != null && specificModel.IsInternalRadio(driver);
        }

        public void UpdateCommunInterfaces(IGreisReply[] elements)
        {
            specificModel?.UpdateCommunInterfaces(elements);
        }

        public char[] InternalRadios => specificModel?.InternalRadios;
        public char InternalGsm => specificModel?.InternalGsm ?? '\0';
        public string PartNumber => specificModel?.PartNumber;

        /// <summary>
        /// From here on, members read specificBoard rather than specificModel, so they follow any
        /// board swap done in Board; IsNewSpectrum further down is the exception.
        /// </summary>
        public GreisCommand[] ParamInfoDataPacket => specificBoard?.ParamInfoDataPacket;

        public GreisCommand[] StaticInfoPacket => specificBoard?.StaticInfoPacket;
        public GreisCommand[] CompassSendPack => specificBoard?.CompassSendPack;
        public GreisCommand[] LevelsSendPack => specificBoard?.LevelsSendPack;
        public GreisCommand[] GyroSendPack => specificBoard?.GyroSendPack;
        public GreisCommand[] ImuSendPack => specificBoard?.ImuSendPack;
        public GreisCommand[] DuoBaselineSendPack => specificBoard?.DuoBaselineSendPack;

        /// <summary>
        /// The setter writes through to the board delegate; with no board the value is dropped and
        /// the getter keeps returning false.
        /// </summary>
        public bool IsMultiAnt
        {
            get => specificBoard?.IsMultiAnt ?? false;
            set
            {
                if (specificBoard != null)
                {
                    specificBoard.IsMultiAnt = value;
                }
            }
        }

        public bool IsDuo
        {
            get => specificBoard?.IsDuo ?? false;
            set
            {
                if (specificBoard != null)
                {
                    specificBoard.IsDuo = value;
                }
            }
        }

        public bool IsQuatro
        {
            get => specificBoard?.IsQuatro ?? false;
            set
            {
                if (specificBoard != null)
                {
                    specificBoard.IsQuatro = value;
                }
            }
        }

        public GreisCommand[] SpectrumInitPack => specificBoard?.SpectrumInitPack;
        public GreisCommand[] SpectrumStatisticPack => specificBoard?.SpectrumStatisticPack;

        public bool HasCompass => specificBoard != null && specificBoard.HasCompass;
        public bool HasLevels => specificBoard != null && specificBoard.HasLevels;

        public bool CanLevelsCalibrate => specificBoard != null && specificBoard.CanLevelsCalibrate;

        public bool HasAgc => specificBoard != null && specificBoard.HasAgc;
        /// <summary>
        /// 0f is the fallback when no board is set.
        /// </summary>
        public float CalibMatrixCheck => specificBoard?.CalibMatrixCheck ?? 0f;

        public bool HasImuDriver => specificBoard != null && specificBoard.HasImuDriver;
        public bool HasMagDriver => specificBoard != null && specificBoard.HasMagDriver;

        public GreisCommand[] DmEpochMessages()
        {
            return specificBoard?.DmEpochMessages();
        }

        public GreisCommand[] EpochMessages()
        {
            return specificBoard?.EpochMessages();
        }

        public bool HasGyro => specificBoard != null && specificBoard.HasGyro;
        public bool HasImu => specificBoard != null && specificBoard.HasImu;

        public bool HasBl => specificBoard != null && specificBoard.HasBl;

        /// <summary>
        /// Reads and writes the model delegate, so replacing specificBoard does not change it.
        /// </summary>
        public bool IsNewSpectrum
        {
            get => specificModel?.IsNewSpectrum ?? false;
            set
            {
                if (specificModel != null)
                {
                    specificModel.IsNewSpectrum = value;
                }
            }
        }

        /// <summary>
        /// Fixed to false for every decorator, without asking either delegate.
        /// </summary>
        public bool CanCalibImu => false;
    }
}
