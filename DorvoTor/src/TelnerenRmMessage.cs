using System;

namespace DorvoTor
{
    /// <summary>
    /// Bit 0 is horizontal and bit 1 is vertical, the reverse of SBASIntegrity.
    /// </summary>
    [Flags]
    public enum RmIntegrity : int
    {
        NO_ALERT = 0,
        HPL_ALERT = 1,
        VPL_ALERT = 2
    }

    public class RmMessage : TelnerenMessageBin
    {
        public RmMessage(string header, byte cs) : base(header, cs) { }


        /// <summary>
        /// Индикатор работы алгоритма(2 - контроль цел, 1 - нет контроля цел., 0 - недоступно)
        /// </summary>
        public byte RaimInd { get; set; }

        /// <summary>
        /// Конторль цел, кол-во спутников
        /// </summary>
        public byte NDof { get; set; }

        public byte Reserved { get; set; }

        /// <summary>
        /// Устанавливая и сбрасывая соототвущий бит в зависимости от сравнения КЦ с пред. установленным уровнем
        /// бит 0 - превышение горизонтального уровня
        /// бит 1 - превышение вертиклаьтного уровня
        /// </summary>
        public byte AlertFlags { get; set; }

        /// <summary>
        /// КЦ плоскости (0,25)
        /// </summary>
        public float DHpl { get; set; }

        /// <summary>
        /// КЦ высоты (0,25)
        /// </summary>
        public float DVpl { get; set; }

        /// <summary>
        /// Контуровое значение
        /// </summary>
        public byte CToRaim { get; set; }

        /// <summary>
        /// Only bits 0 and 1 are tested, so higher bits are ignored.
        /// </summary>
        public RmIntegrity Alert => (RmIntegrity)AlertFlags;
        
        public bool HplAlert => (Alert & RmIntegrity.HPL_ALERT) == RmIntegrity.HPL_ALERT;

        public bool VplAlert => (Alert & RmIntegrity.VPL_ALERT) == RmIntegrity.VPL_ALERT;
    }
}
