using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Communication.Radio
{
  /// <summary>
  /// Класс инкапсулирует работу с методом обновления Aw
  /// </summary>
  public class AwModemCommander : ModemCommander
  {
      /// <summary>
      /// Констурктор, переписывает команды
      /// </summary>
      public AwModemCommander()
      {
          Commands[ModemCommands.CmdOn] = new ModemCommand
          {
              Command = Constants.AwCmdOn
          };
          Commands[ModemCommands.CmdOff] = new ModemCommand
          {
              Command = Constants.AwCmdOff,
              ValidAnswer = AnyAnswer,
              AnswerOk = EmptyAnswer
          };
          Commands[ModemCommands.Info] = new ModemCommand
          {
              Command = Constants.AwInfo,
              Timeout = 5000
          };
          // Succeeds only when the reply ends with "DONE\r\n".
          Commands[ModemCommands.BtOn] = new ModemCommand
          {
              Command = Constants.AwBtOn,
              AnswerOk = Constants.ModemAnswerDone,
              ValidAnswer = new Regex("(DONE\r\n)$"),
              Timeout = 25000
          };
          Commands[ModemCommands.BtPin] = new ModemCommand
          {
              Command = Constants.AwBrPin
          };
          Commands[ModemCommands.BtYes] = new ModemCommand
          {
              Command = Constants.AwBtYes
          };
          Commands[ModemCommands.BtOff] = new ModemCommand
          {
              Command = Constants.AwBtOff
          };
          Commands[ModemCommands.Dstaddr] = new ModemCommand
          {
              Command = Constants.AwDstaddr
          };
          Commands[ModemCommands.DstaddrGet] = new ModemCommand
          {
              Command = Constants.AwDstaddrGet
          };
          // Fills Constants.AwDstaddr with EmptyAddr, so AwDstaddr must be a format string with a
          // {0} placeholder.
          Commands[ModemCommands.DstaddrOff] = new ModemCommand
          {
              Command = String.Format(CultureInfo.InvariantCulture, Constants.AwDstaddr, Constants.EmptyAddr)
          };
          Commands[ModemCommands.MasterOn] = new ModemCommand
          {
              Command = Constants.AwMasterOn
          };
          Commands[ModemCommands.MasterOff] = new ModemCommand
          {
              Command = Constants.AwMasterOff
          };
          Commands[ModemCommands.DPortDataArxOn] = new ModemCommand
          {
              Command = Constants.AwDPortDataArxOn
          };
          Commands[ModemCommands.DPortDataArxOff] = new ModemCommand
          {
              Command = Constants.AwDPortDataArxOff
          };
          Commands[ModemCommands.DPortDataAtxOn] = new ModemCommand
          {
              Command = Constants.AwDPortDataAtxOn
          };
          Commands[ModemCommands.DPortDataAtxOff] = new ModemCommand
          {
              Command = Constants.AwDPortDataAtxOff
          };
          // The pattern is unanchored, so the reply is valid if it contains UART, USB or BT
          // anywhere.
          Commands[ModemCommands.PortDataPar] = new ModemCommand
          {
              Command = Constants.AwPortDataPar,
              ValidAnswer = new Regex("UART|USB|BT"),
              AnswerOk = EmptyAnswer
          };
          Commands[ModemCommands.PortDataSet] = new ModemCommand
          {
              Command = Constants.AwPortDataParSet
          };
          Commands[ModemCommands.Save] = new ModemCommand
          {
              Command = Constants.AwSave,
              Timeout = 10000
          };

          Commands[ModemCommands.Xmod] = new ModemCommand
          {
              Command = Constants.XMod,
              AnswerOk = ((char) 0x15).ToString(CultureInfo.InvariantCulture),
              ValidAnswer = new Regex(((char) 0x15).ToString(CultureInfo.InvariantCulture))
          };
          Commands[ModemCommands.Boot] = new ModemCommand
          {
              Command = Constants.Boot,
              AnswerOk = "\r\n",
              ValidAnswer = ValidRebootAnswer,
              Timeout = 120000
          };
          // Has an empty command; this entry exists to wait for ValidUploadAnswer with the longest
          // timeout.
          Commands[ModemCommands.WaitUploadAnswer] = new ModemCommand
          {
              Command = string.Empty,
              ValidAnswer = ValidUploadAnswer,
              AnswerOk = "\r\n",
              Timeout = 180000
          };

      }

      /// <summary>
      /// Определяет следующую команду после выполнения lastCommand (pairing-режим)
      /// </summary>
      public override ModemCommands PairingNextCommand(ModemCommands lastCommand, bool pairing)
      {
          // Pairing chain: CmdOn, BtOff, DPortDataArxOn, DPortDataAtxOn, BtPin, MasterOn, Dstaddr,
          // BtYes, BtOn, Save, None. Unpairing goes through the Off variants, then MasterOff and
          // DstaddrOff, and rejoins the chain at BtYes. The pairing flag is read only after BtOff
          // and BtPin; later steps follow from the branch already taken. Any command outside the
          // chain throws.
          switch (lastCommand)
          {
              case ModemCommands.CmdOn: return ModemCommands.BtOff;
              case ModemCommands.BtOff: return pairing ? ModemCommands.DPortDataArxOn : ModemCommands.DPortDataArxOff;
              case ModemCommands.DPortDataArxOn: return ModemCommands.DPortDataAtxOn;
              case ModemCommands.DPortDataArxOff: return ModemCommands.DPortDataAtxOff;
              case ModemCommands.DPortDataAtxOn:
              case ModemCommands.DPortDataAtxOff: return ModemCommands.BtPin;
              case ModemCommands.BtPin: return pairing ? ModemCommands.MasterOn : ModemCommands.MasterOff;
              case ModemCommands.MasterOn: return ModemCommands.Dstaddr;
              case ModemCommands.Dstaddr: return ModemCommands.BtYes;
              case ModemCommands.BtYes: return ModemCommands.BtOn;
              case ModemCommands.BtOn: return ModemCommands.Save;
              case ModemCommands.Save: return ModemCommands.None;
              case ModemCommands.DstaddrOff: return ModemCommands.BtYes;
              case ModemCommands.MasterOff: return ModemCommands.DstaddrOff;
              default: throw new Exception("Not supported command");
          }
      }

      /// <summary>
      /// Определяет промежуточные команды (запросы параметров модема, сброс настроек)
      /// </summary>
      public override bool IsPairIntermediate(ModemCommands command)
      {
          // Only None, CmdOn, DstaddrGet and PortDataPar are non-intermediate. Every other
          // command, including ones added later, counts as intermediate.
          switch (command)
          {
              case ModemCommands.None:
              case ModemCommands.CmdOn:
              case ModemCommands.DstaddrGet:
              case ModemCommands.PortDataPar: return false;
              default: return true;
          }
      }


      /// <summary>
      /// Модель модема
      /// </summary>
      public override ModemType Model { get { return ModemType.Aw; } }

      /// <summary>
      /// Нужна ли перезагрузка
      /// </summary>
      public override bool IsNeedReboot { get { return true; } }
  }

}
