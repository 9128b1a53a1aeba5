/*
 * Turns the body of a receiver message into a typed message object, choosing the decoder by the
 * two-character message type. DecodeTelnerenMessage is the entry point. It rejects a body that is
 * null or whose length differs from Lenght, then routes on MessType to one decoder per layout. Any
 * exception thrown while decoding is written to debug output and becomes a null result. Most
 * decoders read fields at fixed byte offsets with BitConverter, so multi-byte values follow the
 * platform's byte order, and pass the header plus a trailing byte of the body to the message
 * constructor. The PM and DL types are text bodies parsed with regular expressions instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DorvoTor.Enums;
using DorvoTor.Interfaces;
using DorvoTor.Messages;

namespace DorvoTor
{

  /// <summary>
  /// Every decoder is public static and can be called directly with a body and a header, which
  /// skips the entry point's length check and exception handling.
  /// </summary>
  public static class GnssMsgDecoder
  {
    public static int _count;

    /// <summary>
    /// Returns null in five cases: the body is missing, its length disagrees with Lenght, the type
    /// is not listed, a decoder rejects the body, or a decoder throws. Type matching is ordinal and
    /// case-sensitive, so "EL" and "El", "PG" and "pg", "BL" and "bL", and "MR" and "mr" all reach
    /// different decoders.
    /// </summary>
    public static TelnerenMessage DecodeTelnerenMessage(IGnssMessage message)
    {
      // Because of this check, each decoder sees exactly as many bytes as the framing announced; a
      // mismatch returns null before any field is read.
      if (message.Body == null || message.Body.Length != message.Lenght) return null;
      // Several decoders have no length check of their own, so reading past the end of a short
      // body throws and is handled by the catch below.
      try
      {
        switch (message.MessType)
        {
          case "PG": return DecodeGeodeticPosition(message.Body, message.MessType);
          case "PO": return DecodeCartesianPosition(message.Body, message.MessType);
          // Both type codes share the same four-byte time-of-day layout.
          case "~~":
          case "::": return DecodeReceiverTime(message.Body, message.MessType);
          case "RD": return DecodeReceiverDate(message.Body, message.MessType);
          case "VG": return DecodeGeodeticVelocity(message.Body, message.MessType);
          case "SG": return DecodePositionVelocityRmsErrors(message.Body, message.MessType);
          case "DP": return DecodeDilutionOfPrecision(message.Body, message.MessType);
          case "TO": return DecodeTimeOffsetMessage(message.Body, message.MessType);
          case "DO": return DecodeDerivTimeOffsetMessage(message.Body, message.MessType);
          case "DL": return DecodeDataLinkStatus(message.Body, message.MessType);
          case "SX": return DecodeSXMessage(message.Body, message.MessType);
          case "SI": return DecodeSiMessage(message.Body, message.MessType);
          case "NN":
          case "AZ":
          case "EC":
          case "E1":
          case "E2":
          case "E3":
          case "E5":
          // All eight of these codes carry one unsigned byte per entry and share a single decoder.
          case "El": return DecodeSatByteMessage(message.Body, message.MessType);

          // EL alone reinterprets its bytes as signed values.
          case "EL": return DecodeSatSByteMessage(message.Body, message.MessType);
          case "DC": return DecodeSatIntMessage(message.Body, message.MessType);
          case "SS": return DecodeSatStatusMessage(message.Body, message.MessType);
          // These three codes share a layout of two-byte unsigned entries.
          case "TC":
          case "SC":
          case "S2": return DecodeSatUShortMessage(message.Body, message.MessType);
          case "AN": return DecodeSatCharMessage(message.Body, message.MessType);
          case "ha": return DecodeHeadingPitchMessage(message.Body, message.MessType);
          case "ar": return DecodeHeadingPitchRollMessage(message.Body, message.MessType);
          case "AR": return DecodeRotationAngelMessage(message.Body, message.MessType);
          case "BL": return DecodeBaselineMessage(message.Body, message.MessType);
          case "bL": return DecodeQuaBaselinesMessage(message.Body, message.MessType);
          case "mr": return DecodeRotationMatrixVectorsMessage(message.Body, message.MessType);
          case "MR": return DecodeRotationMatrixMessage(message.Body, message.MessType);
          case "sP": return DecodeGnssSpecMessage(message.Body, message.MessType);
          case "Sp": return DecodeGnssSpecNewMessage(message.Body, message.MessType);
          case "ms": return DecodeRadioSpecMessage(message.Body, message.MessType);
          case "sa": return DecodeSpoofSaMessage(message.Body, message.MessType);
          case "SE": return DecodSeMessage(message.Body, message.MessType);
          case "UO": return DecodUOMessage(message.Body, message.MessType);
          case "Ri": return PositionLevelAlarmMessage(message.Body, message.MessType);
          case "MA": return DecodeAccMagMessage(message.Body, message.MessType);
          case "Rm": return RmMessage(message.Body, message.MessType);
          case "su": return DecodeRtkSuMessage(message.Body, message.MessType);
          case "mu": return DecodeRtkMuMessage(message.Body, message.MessType);
          case "pu": return DecodeRtkPuMessage(message.Body, message.MessType);
          case "PM": return DecodPmMessage(message.Body, message.MessType);
          case "aV": return DecodeAvMessage(message.Body, message.MessType);
          case "sj": return DecodeSpoofSjMessage(message.Body, message.MessType);
          case "td": return DecodeMeteoMessage(message.Body, message.MessType);
          case "pg": return DecodePoleGeodetic(message.Body, message.MessType);
          case "mp": return DecodeLocalPosition(message.Body, message.MessType);
        }
      }
      catch (Exception e)
      {
        // The exception is only written to debug output, so the caller sees null, exactly as for
        // an unknown type.
        Debug.WriteLine(e);
      }
      return null;
    }

    /// <summary>
    /// Reads three floats at offsets 0, 4 and 8 into Wx, Wy and Wz. The constructor gets the last
    /// byte of the body rather than byte 12, so a longer body still decodes and its extra bytes are
    /// skipped.
    /// </summary>
    public static AvMessage DecodeAvMessage(byte[] rawData, string header)
    {
      // Twelve bytes of floats plus one trailing byte is the minimum.
      if (rawData.Length < 13) return null;
      var res = new AvMessage(header, rawData.Last()) { Wx = BitConverter.ToSingle(rawData, 0), Wy = BitConverter.ToSingle(rawData, 4), Wz = BitConverter.ToSingle(rawData, 8) };
      return res;
    }

    public static PmMessage DecodPmMessage(byte[] rawData, string header)
    {
      var msg = Encoding.UTF8.GetString(rawData);
      var regex = new Regex("^([a-z/]*)=(\".*\"|{.*})(,?@)([0-9a-fA-F]{2})$");
      var match = regex.Match(msg);
      // The pattern has four capture groups, so Groups.Count is five on any successful match and
      // the count test passes whenever Success does.
      if (match.Success && match.Groups.Count > 4)
      {
        // The last group is the two hex digits, which are passed as characters and not parsed into
        // a byte, unlike in the DL decoder.
        var crcStr = match.Groups[match.Groups.Count - 1].Value;
        try
        {
          // Trim only removes quotes, so a brace-block value keeps its braces.
          var result = new PmMessage(header, crcStr.ToArray()) { Name = match.Groups[1].Value, Val = match.Groups[2].Value.Trim('"') };
          return result;
        }
        catch (Exception e)
        {
          Debug.WriteLine(e);
          return null;
        }
      }
      return null;
    }

    /// <summary>
    /// Each rover is a 24-byte record of three doubles, X, Y and Z, read from offsets i*24, i*24+8
    /// and i*24+16.
    /// </summary>
    public static PuMessage DecodeRtkPuMessage(byte[] rawData, string header)
    {
      // A remainder of 0 or 1 is accepted, so the body may end with one trailing byte. For
      // example, 49 bytes gives two rovers with remainder 1, while 50 bytes returns null.
      if (rawData.Length % 24 > 1)
      {
        return null;
      }
      // Integer division drops the single trailing byte when there is one, so it is never read as
      // part of a rover.
      var nRovers = rawData.Length / 24;
      var result = new PuMessage(nRovers, header, rawData.Last());
      for (int i = 0; i < nRovers; i++)
      {
        var pos = new CartesianPos { X = BitConverter.ToDouble(rawData, i * 24), Y = BitConverter.ToDouble(rawData, i * 24 + 8), Z = BitConverter.ToDouble(rawData, i * 24 + 16) };
        result.RoversPos[i] = pos;

      }
      return result;
    }

    /// <summary>
    /// Infers the per-engine record size from the body length minus the trailing byte. It tries 22,
    /// then 23, then 25 bytes per engine and rejects any other length.
    /// </summary>
    public static MuMessage DecodeRtkMuMessage(byte[] rawData, string header)
    {
      int rovers = 0;
      int rtkSize = 0;
      int dataLen = rawData.Length - 1;
      // The order matters when a length divides by several sizes. For example, 506 data bytes
      // matches 22 first and gives 23 engines of 22 bytes, never 22 of 23. A length of 50 fails 22
      // and 23 and gives two 25-byte engines. A one-byte body gives zero engines.
      if (dataLen % 22 == 0)
      {
        rovers = dataLen / 22;
        rtkSize = 22;
      }
      else if (dataLen % 23 == 0)
      {
        rtkSize = 23;
        rovers = dataLen / 23;
      }
      else if (dataLen % 25 == 0)
      {
        rtkSize = 25;
        rovers = dataLen / 25;
      }
      else
      {
        return null;
      }
      var result = new MuMessage(rovers, header, rawData.Last());
      for (int i = 0; i < rovers; i++)
      {
        // The first 22 bytes are common to all three sizes: six single-byte fields, uint32 values
        // at 6 and 10, and floats at 14 and 18, each offset from the start of the engine's record.
        var engine = new RtkEngine
        {
          Valid = rawData[i * rtkSize + 0],
          Status = rawData[i * rtkSize + 1],
          NgGps = rawData[i * rtkSize + 2],
          NGlo = rawData[i * rtkSize + 3],
          NGal = rawData[i * rtkSize + 4],
          NQzss = rawData[i * rtkSize + 5],
          EpochsSinceReset = BitConverter.ToUInt32(rawData, i * rtkSize + 6),
          NWeight = BitConverter.ToUInt32(rawData, i * rtkSize + 10),
          Progress = BitConverter.ToSingle(rawData, i * rtkSize + 14),
          Rms = BitConverter.ToSingle(rawData, i * rtkSize + 18)
        };
        // The 23-byte form adds only ResetReason at offset 22.
        if (rtkSize == 23)
        {
          engine.ResetReason = rawData[i * rtkSize + 22];
        }
        // The 25-byte form instead adds three counts at offsets 22 to 24 and leaves ResetReason
        // unset.
        if (rtkSize == 25)
        {
          engine.NSbas = rawData[i * rtkSize + 22];
          engine.NBds = rawData[i * rtkSize + 23];
          engine.NIrnss = rawData[i * rtkSize + 24];
        }
        result.RtkEngines[i] = engine;
      }
      return result;
    }

    /// <summary>
    /// Copies six 7-by-6 byte grids from the start of the body, filling each grid row by row. That
    /// is 6*7*6 = 252 bytes, with the last byte of the body passed as the trailing byte.
    /// </summary>
    public static SuMessage DecodeRtkSuMessage(byte[] rawData, string header)
    {
      // 252 grid bytes plus one trailing byte is the minimum. In a longer body the bytes between
      // offset 252 and the last byte are not read.
      if (rawData.Length < 253)
      {
        return null;
      }

      var result = new SuMessage(header, rawData.Last());
      // n runs across all grids without resetting, so grid m starts at byte m*42.
      int n = 0;
      for (int m = 0; m < 6; m++)
      {
        var data = new byte[7, 6];
        for (int i = 0; i < 7; i++)
        {
          for (int j = 0; j < 6; j++)
          {
            data[i, j] = rawData[n++];
          }
        }
        result.Rtks.Add(data);
      }
      return result;
    }

    /// <summary>
    /// Reads four floats from bytes 0 to 15 and a ushort at 16, then passes byte 18 as the trailing
    /// byte. Unlike decoders using Last(), it ignores anything after byte 18.
    /// </summary>
    public static PositionLevelAlarmMessage PositionLevelAlarmMessage(byte[] rawData, string header)
    {
      if (rawData.Length < 19)
        return null;
      var result = new PositionLevelAlarmMessage(header, rawData[18])
      {
        HPl = BitConverter.ToSingle(rawData, 0),
        VPl = BitConverter.ToSingle(rawData, 4),
        HFom = BitConverter.ToSingle(rawData, 8),
        VFom = BitConverter.ToSingle(rawData, 12),
        AlertFlags = BitConverter.ToUInt16(rawData, 16)
      };
      return result;
    }

    /// <summary>
    /// Bytes 0 to 3 are single-byte fields, 4 and 8 hold floats, 12 is one more byte, and byte 13
    /// is passed to the constructor.
    /// </summary>
    public static RmMessage RmMessage(byte[] rawData, string header)
    {
      if (rawData.Length < 14)
        return null;
      var result = new RmMessage(header, rawData[13])
      {
        RaimInd = rawData[0],
        NDof = rawData[1],
        Reserved = rawData[2],
        AlertFlags = rawData[3],
        DHpl = BitConverter.ToSingle(rawData, 4),
        DVpl = BitConverter.ToSingle(rawData, 8),
        CToRaim = rawData[12]
      };
      return result;

    }

    /// <summary>
    /// Fills UtcOffs in place from fixed offsets that end at byte 22, so a body under 23 bytes
    /// throws and the entry point returns null. UtcOffs is written into without being assigned
    /// here, so it must already exist when the constructor returns.
    /// </summary>
    public static GpsUtcTimeParametersMessage DecodUOMessage(byte[] rawData, string header)
    {
      var result = new GpsUtcTimeParametersMessage(header, rawData.Last());
      result.UtcOffs.A0 = BitConverter.ToDouble(rawData, 0);
      result.UtcOffs.A1 = BitConverter.ToSingle(rawData, 8);
      result.UtcOffs.Tot = BitConverter.ToUInt32(rawData, 12);
      result.UtcOffs.Wnt = BitConverter.ToUInt16(rawData, 16);
      result.UtcOffs.Dtls = rawData[18];
      result.UtcOffs.Dn = rawData[19];
      result.UtcOffs.Wnlsf = BitConverter.ToUInt16(rawData, 20);
      result.UtcOffs.Dtlsf = rawData[22];

      return result;
    }

    /// <summary>
    /// Keeps the first five bytes unparsed as OpaqueData and passes byte 5 as the trailing byte.
    /// </summary>
    public static SeTelnerenMessage DecodSeMessage(byte[] rawData, string header)
    {
      var res = new SeTelnerenMessage(header, rawData[5])
      {
        OpaqueData = rawData.Take(5).ToArray()
      };
      return res;
    }

    /// <summary>
    /// A six-byte header (four single bytes, then the ushort Mean) is followed by six-byte peak
    /// records until the body runs out.
    /// </summary>
    public static SpoofSaMessage DecodeSpoofSaMessage(byte[] rawData, string header)
    {
      // A short body is only reported to debug output; decoding still goes ahead and reads the
      // header.
      if(rawData.Length<199)
        Debug.WriteLine("Decode SpoofSaMessage Error!!!");
      var peaks = new List<SpoofSaMessage.PeaksSa>();
      var resMessage = new SpoofSaMessage(header, rawData.Last())
      {
        System = rawData[0],
        Slot = rawData[1],
        Nbad = rawData[2],
        Sigma = rawData[3],
        Mean = BitConverter.ToUInt16(rawData, 4)
      };
      var step = 6;
      var k = 6;
      byte tail = 0;
      // Each pass copies the next six bytes. A single leftover byte ends the loop as the trailing
      // byte, and a leftover of two to five bytes is logged and dropped. For example, 19 bytes
      // gives peaks at offsets 6 and 12, and byte 18 ends the loop.
      while (k < rawData.Length)
      {
        var peak = new SpoofSaMessage.PeaksSa {};
        var data = rawData.Skip(k).Take(step).ToArray();
        if (data.Length == 1)
        {
          tail = data[0];
          break;
        }
        if (data.Length < 6)
        {
          Debug.WriteLine("DecodeSpoofSaMessage Error!!!");
          break;
        }
        // Record layout: svid, stat, then the ushorts max1 at 2 and max2 at 4 within the six-byte
        // slice.
        peak.svid = data[0];
        peak.stat = data[1];

        peak.max1 = BitConverter.ToUInt16(data, 2);
        peak.max2 = BitConverter.ToUInt16(data, 4);
        peaks.Add(peak);
        k += step;
      }
      resMessage.Peaks = peaks.ToArray();
      return resMessage;
    }

    /// <summary>
    /// Reads two int32 values at 0 and 4 and passes byte 8 as the trailing byte.
    /// </summary>
    public static RadioSpecMessage DecodeRadioSpecMessage(byte[] rawData, string header)
    {
      var res = new RadioSpecMessage(header, rawData[8])
      {
        frq = BitConverter.ToInt32(rawData, 0),
        pwr = BitConverter.ToInt32(rawData, 4)
      };
      return res;
    }

    /// <summary>
    /// Bytes 4 and 5 give N points and M spectra. The body must then be exactly N*M*4 + 7 bytes:
    /// six header bytes, M blocks of 4N bytes, and one trailing byte.
    /// </summary>
    public static ExtendedSpecMessage DecodeGnssSpecMessage(byte[] rawData, string header)
    {
      var N = rawData[4];
      var M = rawData[5];
      // For example, N = 10 and M = 2 requires 87 bytes. The product is computed in int, so byte
      // operands cannot overflow here.
      if (rawData.Length != N * M * 4 + 7) return null;
      var result = new ExtendedSpecMessage(N, M, header, rawData.Last())
      {
        CurrFrq = BitConverter.ToInt16(rawData, 0),
        FinalFrq = BitConverter.ToInt16(rawData, 2),
        N = rawData[4],
        M = rawData[5]
      };
      int k = 6;
      // Each block is N Int16 values followed by N minimum and N maximum AGC bytes, 4N bytes in
      // all. k carries on across blocks, so block m starts at 6 + 4*N*m.
      foreach (var spec in result.S)
      {
        for (int i = 0; i < N; i++)
        {
          spec.Spec[i] = BitConverter.ToInt16(rawData, k);
          k += 2;
        }
        for (int i = 0; i < N; i++)
        {
          spec.Agcmin[i] = (rawData[k++]);
        }
        for (int i = 0; i < N; i++)
        {
          spec.Agcmax[i] = (rawData[k++]);
        }
      }

      return result;
    }

    /// <summary>
    /// Decodes a variable-length spectrum followed by optional sections. Each section is read only
    /// when enough bytes remain after the previous one.
    /// </summary>
    public static NewSpecMessage DecodeGnssSpecNewMessage(byte[] rawData, string header)
    {
      Debug.WriteLine("Sp message " + rawData.Length);
      var result = new NewSpecMessage(header, rawData.Last());
      result.Frq0 = BitConverter.ToInt32(rawData, 0);
      result.NameId = rawData[4];
      result.N = rawData[5];
      result.NOut = BitConverter.ToInt16(rawData, 6);
      // NOut from bytes 6 and 7 sizes Points. A negative NOut makes the allocation throw, and the
      // entry point then returns null.
      result.Points = new Int16[result.NOut];
      var index = 8;
      // The points fill 2*NOut bytes from offset 8, so index ends at 8 + 2*NOut.
      for (int i = 0; i < result.NOut; i++)
      {
        var s = BitConverter.ToInt16(rawData, index);
        index += 2;
        result.Points[i] = s;
      }
      // More than one remaining byte means the extended section is present. A single remaining
      // byte is only the trailing byte.
      if (rawData.Length > index + 1)
      {
        result.Frq00 = BitConverter.ToSingle(rawData, index);
        index += 4;
        result.CurStep = BitConverter.ToSingle(rawData, index);
        index += 4;
        result.CurSize = BitConverter.ToInt32(rawData, index);
        index += 4;
        Debug.WriteLine("DecodeGnssSpecNewMessage Frq00 " + result.Frq00 + " curSize " + result.CurSize);
        // The name runs from index up to the first zero byte after it. If there is no zero, or the
        // zero sits at index itself, size falls back to everything before the trailing byte. For
        // example, a zero at index+3 gives a three-byte name.
        var indexOfDelimiter = Array.IndexOf(rawData, (byte)0, index);
        var size = indexOfDelimiter > index ? indexOfDelimiter - index : rawData.Length - 1 - index;
        result.SpectrumName = new byte[size];
        Buffer.BlockCopy(rawData, index, result.SpectrumName, 0, size);
        // The name field advances a fixed 8 bytes, however many bytes were copied.
        index += 8;
        // TimeTag is read only when at least five bytes remain, which keeps the trailing byte out
        // of it.
        if (index < rawData.Length - 4)
        {
          result.TimeTag = BitConverter.ToInt32(rawData, index);
          index += 4;
          if (index < rawData.Length - 8)
          {
            // The zero search is limited to the eight-byte LogPoint field; without a zero, all
            // eight bytes are copied.
            indexOfDelimiter = Array.IndexOf(rawData, (byte)0, index, 8);
            size = indexOfDelimiter >= 0 ? indexOfDelimiter - index : 8;
            result.LogPoint = new byte[size];
            Buffer.BlockCopy(rawData, index, result.LogPoint, 0, size);
            index += 8;
            // Antenna is read only when at least two bytes remain, so the trailing byte is not
            // taken as the antenna.
            if (index < rawData.Length - 1)
            {
              result.Antenna = (char)rawData[index];
              index++;
            }
          }
        }
      }
      return result;
    }

    public static RotationMatrixMessage DecodeRotationMatrixMessage(byte[] rawData, string header)
    {
      // Accepts only 36 or 37 bytes. In the 37-byte form Flag sits at 35; in both forms the last
      // byte is the trailing byte.
      if (rawData.Length < 36 || rawData.Length > 37) return null;
      var result = new RotationMatrixMessage(header, rawData.Last())
      {
        Time = BitConverter.ToUInt32(rawData, 0),
        Q00 = BitConverter.ToSingle(rawData, 4),
        Q01 = BitConverter.ToSingle(rawData, 8),
        Q02 = BitConverter.ToSingle(rawData, 12),
        Q12 = BitConverter.ToSingle(rawData, 16),
        Rms = new float[3],
        Sol = new byte[3],
      };
      result.Rms[0] = BitConverter.ToSingle(rawData, 20);
      result.Rms[1] = BitConverter.ToSingle(rawData, 24);
      result.Rms[2] = BitConverter.ToSingle(rawData, 28);
      result.Sol[0] = rawData[32];
      result.Sol[1] = rawData[33];
      result.Sol[2] = rawData[34];
      if (rawData.Length == 37)
        result.Flag = rawData[35];
      return result;
    }

    /// <summary>
    /// A 38-byte minimum covers the uint time and three acceleration floats, three induction
    /// floats, magnitude and temperature, plus Calibrated at 36 and the trailing byte at 37.
    /// </summary>
    public static AccMagMessage DecodeAccMagMessage(byte[] rawData, string header)
    {
      if (rawData.Length < 38) return null;
      var result = new AccMagMessage(header, rawData.Last())
      {
        Time = BitConverter.ToUInt32(rawData, 0),
        Accelerations = new float[3],
      };
      result.Accelerations[0] = BitConverter.ToSingle(rawData, 4);
      result.Accelerations[1] = BitConverter.ToSingle(rawData, 8);
      result.Accelerations[2] = BitConverter.ToSingle(rawData, 12);
      result.Induction = new float[3];
      result.Induction[0] = BitConverter.ToSingle(rawData, 16);
      result.Induction[1] = BitConverter.ToSingle(rawData, 20);
      result.Induction[2] = BitConverter.ToSingle(rawData, 24);
      result.Magnitude = BitConverter.ToSingle(rawData, 28);
      result.Temperature = BitConverter.ToSingle(rawData, 32);
      result.Calibrated = rawData[36];
      return result;
    }

    /// <summary>
    /// The first 36 bytes match the MR layout with Flag always present. Three baseline vectors of
    /// three floats each follow at 36, 48 and 60, and the 73rd byte is trailing.
    /// </summary>
    public static RotationMatrixVectorsMessage DecodeRotationMatrixVectorsMessage(byte[] rawData, string header)
    {
      if (rawData.Length < 73) return null;
      var result = new RotationMatrixVectorsMessage(header, rawData.Last())
      {
        Time = BitConverter.ToUInt32(rawData, 0),
        Q00 = BitConverter.ToSingle(rawData, 4),
        Q01 = BitConverter.ToSingle(rawData, 8),
        Q02 = BitConverter.ToSingle(rawData, 12),
        Q12 = BitConverter.ToSingle(rawData, 16),
        Rms = new float[3],
        Bl0 = new float[3],
        Bl1 = new float[3],
        Bl2 = new float[3],
      };
      result.Rms[0] = BitConverter.ToSingle(rawData, 20);
      result.Rms[1] = BitConverter.ToSingle(rawData, 24);
      result.Rms[2] = BitConverter.ToSingle(rawData, 28);
      result.Sol = new byte[3];
      result.Sol[0] = rawData[32];
      result.Sol[1] = rawData[33];
      result.Sol[2] = rawData[34];
      result.Flag = rawData[35];
      result.Bl0[0] = BitConverter.ToSingle(rawData, 36);
      result.Bl0[1] = BitConverter.ToSingle(rawData, 40);
      result.Bl0[2] = BitConverter.ToSingle(rawData, 44);
      result.Bl1[0] = BitConverter.ToSingle(rawData, 48);
      result.Bl1[1] = BitConverter.ToSingle(rawData, 52);
      result.Bl1[2] = BitConverter.ToSingle(rawData, 56);
      result.Bl2[0] = BitConverter.ToSingle(rawData, 60);
      result.Bl2[1] = BitConverter.ToSingle(rawData, 64);
      result.Bl2[2] = BitConverter.ToSingle(rawData, 68);
      return result;
    }

    /// <summary>
    /// Reads three doubles, a float sigma at 24 and a solution byte at 28. An int32 time then sits
    /// at 29 to 32, an unaligned offset that BitConverter reads without trouble. The 34th byte is
    /// trailing.
    /// </summary>
    public static BaselineMessage DecodeBaselineMessage(byte[] rawData, string header)
    {
      if (rawData.Length < 34)
      {
        return null;
      }
      var result = new BaselineMessage(header, rawData.Last())
      {
        X = BitConverter.ToDouble(rawData, 0),
        Y = BitConverter.ToDouble(rawData, 8),
        Z = BitConverter.ToDouble(rawData, 16),
        Sigma = BitConverter.ToSingle(rawData, 24),
        Sol = rawData[28],
        Time = BitConverter.ToInt32(rawData, 29),

      };
      return result;
    }
    /// <summary>
    /// Reads twelve floats in four groups of three (three baselines, then sigma) and three solution
    /// bytes at 48 to 50. For a body of exactly 52 bytes, byte 51 is the trailing byte.
    /// </summary>
    public static QuaBaseLinesMessage DecodeQuaBaselinesMessage(byte[] rawData, string header)
    {
      if (rawData.Length < 52)
      {
        return null;
      }
      var result = new QuaBaseLinesMessage(header, rawData.Last())
      {
        Bl0 = new[]{
          BitConverter.ToSingle(rawData, 0),
         BitConverter.ToSingle(rawData, 4),
        BitConverter.ToSingle(rawData, 8)
      },
        Bl1 = new[] { BitConverter.ToSingle(rawData, 12),
         BitConverter.ToSingle(rawData, 16),
        BitConverter.ToSingle(rawData, 20)},
        Bl2 = new[]{  BitConverter.ToSingle(rawData, 24),
         BitConverter.ToSingle(rawData, 28),
         BitConverter.ToSingle(rawData, 32)},
        Sigma = new[]{ BitConverter.ToSingle(rawData, 36),
        BitConverter.ToSingle(rawData, 40),
        BitConverter.ToSingle(rawData, 44)},
        Sol = new[] { rawData[48], rawData[49], rawData[50] }
      };
      return result;

    }
    /// <summary>
    /// The layout depends on length. Exactly 30 bytes has Flags at 28. 33 or more bytes has three
    /// Sol bytes at 28 to 30 and Flags at 31. 35 or more bytes also carries the ushort InsErrors at
    /// 32 and 33. Lengths 31 and 32 leave Flags and Sol unset.
    /// </summary>
    public static RotAngelMessage DecodeRotationAngelMessage(byte[] rawData, string header)
    {
      if (rawData.Length < 30) return null;
      var result = new RotAngelMessage(header, rawData.Last())
      {
        Time = BitConverter.ToUInt32(rawData, 0),
        Pitch = BitConverter.ToSingle(rawData, 4),
        Roll = BitConverter.ToSingle(rawData, 8),
        Heading = BitConverter.ToSingle(rawData, 12),
        PitchRms = BitConverter.ToSingle(rawData, 16),
        RollhRms = BitConverter.ToSingle(rawData, 20),
        HeadingRms = BitConverter.ToSingle(rawData, 24),
      };
      if (rawData.Length == 30)
      {
        result.Flags = rawData[28];
      }
      else if (rawData.Length >= 33)
      {
        result.Sol = rawData.Skip(28).Take(3).ToArray();
        result.Flags = rawData[31];
        if(rawData.Length>=35)
        {
          result.InsErrors = BitConverter.ToUInt16(rawData, 32);
        }
        
      }
      return result;
    }

    /// <summary>
    /// Heading and pitch floats at 0 and 4, Sol at 8, and byte 9 as the trailing byte.
    /// </summary>
    public static HeadingPitchMessage DecodeHeadingPitchMessage(byte[] rawData, string header)
    {
      if (rawData.Length < 10)
      {
        return null;
      }
      var result = new HeadingPitchMessage(header, rawData[9])
      {
        Heading = BitConverter.ToSingle(rawData, 0),
        Pitch = BitConverter.ToSingle(rawData, 4),
        Sol = rawData[8],
      };
      return result;
    }

    /// <summary>
    /// Heading, pitch and roll floats at 0, 4 and 8, with byte 12 as the trailing byte.
    /// </summary>
    public static HeadingPitchRollMessage DecodeHeadingPitchRollMessage(byte[] rawData, string header)
    {
      if (rawData.Length < 13)
      {
        return null;
      }
      var result = new HeadingPitchRollMessage(header, rawData[12])
      {
        Heading = BitConverter.ToSingle(rawData, 0),
        Pitch = BitConverter.ToSingle(rawData, 4),
        Roll = BitConverter.ToSingle(rawData, 8),

      };
      return result;
    }

    /// <summary>
    /// All but the last two bytes are per-entry values, the second-to-last is Sol and the last is
    /// trailing. For example, 10 bytes gives eight values with Sol from byte 8.
    /// </summary>
    public static SatStatusIndex DecodeSatStatusMessage(byte[] rawData, string header)
    {
      var result = new SatStatusIndex(header, rawData.Last())
      {
        ValArray = rawData.Take(rawData.Length - 2).ToArray(),
        Sol = rawData[rawData.Length - 2]
      };
      return result;
    }

    /// <summary>
    /// Reads consecutive two-byte pairs from offset 0 while at least two bytes remain. An odd body
    /// of 2k+1 bytes therefore yields k values and leaves the final byte for the constructor; for
    /// example, 7 bytes gives three values and byte 6 is trailing.
    /// </summary>
    public static SatMessage<UInt16> DecodeSatUShortMessage(byte[] rawData, string header)
    {
      var values = new List<UInt16>();
      int offset = 0;
      while (offset <= rawData.Length - 2)
      {
        values.Add(BitConverter.ToUInt16(rawData.Skip(offset).Take(2).ToArray(), 0));
        offset += 2;
      }
      var result = new SatMessage<UInt16>(header, rawData.Last())
      {
        ValArray = values.ToArray()
      };
      return result;
    }

    /// <summary>
    /// Same pairing as the ushort decoder, but each pair is read as a signed value.
    /// </summary>
    public static SatMessage<Int16> DecodeSatShortMessage(byte[] rawData, string header)
    {
      var values = new List<Int16>();
      int offset = 0;
      while (offset <= rawData.Length - 2)
      {
        values.Add(BitConverter.ToInt16(rawData.Skip(offset).Take(2).ToArray(), 0));
        offset += 2;
      }
      var result = new SatMessage<Int16>(header, rawData.Last())
      {
        ValArray = values.ToArray()
      };
      return result;
    }

    /// <summary>
    /// For example, 17 bytes gives four values from offsets 0, 4, 8 and 12, and byte 16 is
    /// trailing.
    /// </summary>
    public static SatMessage<Int32> DecodeSatIntMessage(byte[] rawData, string header)
    {
      var values = new List<Int32>();
      int offset = 0;
      // Four bytes are read per value while at least four remain, so the checksum byte is left out.
      while (offset <= rawData.Length - 4)
      {
        values.Add(BitConverter.ToInt32(rawData.Skip(offset).Take(4).ToArray(), 0));
        offset += 4;
      }
      var result = new SatMessage<Int32>(header, rawData.Last())
      {
        ValArray = values.ToArray()
      };
      return result;
    }

    /// <summary>
    /// Every byte but the last becomes one value. The cast reinterprets 0x80 to 0xFF as negative,
    /// so 0xFF becomes -1.
    /// </summary>
    public static SatMessage<sbyte> DecodeSatSByteMessage(byte[] rawData, string header)
    {
      var result = new SatMessage<sbyte>(header, rawData.Last())
      {
        ValArray = rawData.Take(rawData.Length - 1).Select(b => (sbyte)b).ToArray()
      };
      return result;
    }
    /// <summary>
    /// Every byte but the last becomes one unsigned value, unchanged.
    /// </summary>
    public static SatMessage<byte> DecodeSatByteMessage(byte[] rawData, string header)
    {
      var result = new SatMessage<byte>(header, rawData.Last())
      {
        ValArray = rawData.Take(rawData.Length - 1).ToArray()
      };
      return result;
    }
    /// <summary>
    /// (char)b maps each byte to the code point of the same number, so bytes above 127 become
    /// Latin-1 characters; no text decoding is applied.
    /// </summary>
    public static SatMessage<char> DecodeSatCharMessage(byte[] rawData, string header)
    {
      var result = new SatMessage<char>(header, rawData.Last())
      {
        ValArray = rawData.Take(rawData.Length - 1).Select(b => (char)b).ToArray()
      };
      return result;
    }

    /// <summary>
    /// Same layout as the byte decoder: all bytes but the last become values.
    /// </summary>
    public static SatIndMessage DecodeSiMessage(byte[] rawData, string header)
    {
      var result = new SatIndMessage(header, rawData.Last())
      {
        ValArray = rawData.Take(rawData.Length - 1).ToArray()
      };
      return result;
    }
    /// <summary>
    /// Builds byte pairs while i &lt; Length - 2. The post-increments are evaluated left to right,
    /// so each pair's first byte is the first Esi argument. For example, 7 bytes gives pairs at 0,
    /// 2 and 4, and byte 6 is trailing.
    /// </summary>
    public static ExSatIndMessage DecodeSXMessage(byte[] rawData, string header)
    {
      var esi = new List<Esi>();
      int i = 0;
      while (i < rawData.Length - 2)
      {
        esi.Add(new Esi(rawData[i++], rawData[i++]));
      }
      var result = new ExSatIndMessage(header, rawData.Last()) { ESi = esi.ToArray() };
      return result;
    }

    /// <summary>
    /// Two floats at 0 and 4, with byte 8 as the trailing byte.
    /// </summary>
    public static DerivTimeOffsetMessage DecodeDerivTimeOffsetMessage(byte[] rawData, string header)
    {
      if (rawData.Length < 9) return null;
      var result = new DerivTimeOffsetMessage(header, rawData[8])
      {
        Val = BitConverter.ToSingle(rawData, 0),
        SVal = BitConverter.ToSingle(rawData, 4)
      };
      return result;
    }

    /// <summary>
    /// Two doubles at 0 and 8, with byte 16 as the trailing byte.
    /// </summary>
    public static TimeOffsetMessage DecodeTimeOffsetMessage(byte[] rawData, string header)
    {
      if (rawData.Length < 17) return null;
      var result = new TimeOffsetMessage(header, rawData[16])
      {
        Val = BitConverter.ToDouble(rawData, 0),
        SVal = BitConverter.ToDouble(rawData, 8)
      };
      return result;
    }

    /// <summary>
    /// Year is a ushort from bytes 0 and 1, followed by month, day and Base; byte 5 is trailing.
    /// There is no length check, so fewer than six bytes throws into the entry point's catch.
    /// </summary>
    public static ReceiverDateMessage DecodeReceiverDate(byte[] rawData, string header)
    {
      var result = new ReceiverDateMessage(header, rawData[5]);
      var yearBytes = rawData.Take(2).ToArray();
      result.Year = BitConverter.ToUInt16(yearBytes, 0);
      result.Month = rawData[2];
      result.Day = rawData[3];
      result.Base = rawData[4];
      return result;
    }

    /// <summary>
    /// Tod comes from the first four bytes, and byte 4 is trailing.
    /// </summary>
    public static ReceiverTimeMessage DecodeReceiverTime(byte[] rawData, string header)
    {
      var result = new ReceiverTimeMessage(header, rawData[4]);
      var todBytes = rawData.Take(4).ToArray();
      result.Tod = BitConverter.ToUInt32(todBytes, 0);
      return result;
    }

    /// <summary>
    /// Three doubles, a float sigma at 24 and Sol at 28, with byte 29 passed as the trailing byte.
    /// </summary>
    public static GeodeticPositionMessage DecodeGeodeticPosition(byte[] rawData, string header)
    {
      if (rawData.Length < 30) return null;
      var result = new GeodeticPositionMessage(header, rawData[29])
      {
        LatRad = BitConverter.ToDouble(rawData, 0),
        LonRad = BitConverter.ToDouble(rawData, 8),
        Alt = BitConverter.ToDouble(rawData, 16),
        pSigma = BitConverter.ToSingle(rawData, 24),
        Sol = rawData[28],
      };
      return result;
    }

    /// <summary>
    /// Reads four doubles N, E, U and Sep, then a float sigma at 32 and single bytes at 36 to 38.
    /// Prj is a ushort at 39, GridZone a byte at 41 and ChIssue a ushort at 42 and 43. The 45-byte
    /// minimum guarantees a trailing byte at 44 or later.
    /// </summary>
    public static PositionInLocalPlaneMessage DecodeLocalPosition(byte[] rawData, string header)
    {
      if (rawData.Length < 45) return null;
      var result = new PositionInLocalPlaneMessage(header, rawData.LastOrDefault())
      {
        N = BitConverter.ToDouble(rawData, 0),
        E = BitConverter.ToDouble(rawData, 8),
        U = BitConverter.ToDouble(rawData, 16),
        Sep = BitConverter.ToDouble(rawData, 24),
        PSigma = BitConverter.ToSingle(rawData, 32),
        Sol = rawData[36],
        Grid = rawData[37],
        Geoid = rawData[38],
        Prj = BitConverter.ToUInt16(rawData, 39),
        GridZone = rawData[41],
        ChIssue = BitConverter.ToUInt16(rawData, 42),
      };
      return result;
    }

    /// <summary>
    /// Reads three doubles and a float sigma, Sol at 28 and a uint time at 29, then a ushort at 33,
    /// floats at 35 and 39, and a ushort at 43. These fields end at byte 44, so 46 bytes leaves
    /// byte 45 as trailing.
    /// </summary>
    public static PoleGeodeticMessage DecodePoleGeodetic(byte[] rawData, string header)
    {
      if (rawData.Length < 46) return null;
      var result = new PoleGeodeticMessage(header, rawData.LastOrDefault())
      {
        DecLatDouble = BitConverter.ToDouble(rawData, 0),
        DecLonDouble = BitConverter.ToDouble(rawData, 8),
        Alt = BitConverter.ToDouble(rawData, 16),
        pSigma = BitConverter.ToSingle(rawData, 24),
        Sol = rawData[28],
        SolTime = BitConverter.ToUInt32(rawData, 29),
        Error = BitConverter.ToUInt16(rawData, 33),
        Tilt = BitConverter.ToSingle(rawData, 35),
        Az = BitConverter.ToSingle(rawData, 39),
        St = BitConverter.ToUInt16(rawData, 43),
      };
      return result;
    }

    /// <summary>
    /// Same 30-byte layout as PG, with X, Y and Z in place of the geodetic values, but without a
    /// length check.
    /// </summary>
    public static CartesianPositionMessage DecodeCartesianPosition(byte[] rawData, string header)
    {
      var result = new CartesianPositionMessage(header, rawData[29])
      {
        X = BitConverter.ToDouble(rawData, 0),
        Y = BitConverter.ToDouble(rawData, 8),
        Z = BitConverter.ToDouble(rawData, 16),
        pSigma = BitConverter.ToSingle(rawData, 24),
        Sol = rawData[28],
      };
      return result;
    }

    /// <summary>
    /// Four floats at 0 to 15, Sol at 16 and byte 17 as trailing; a shorter body throws into the
    /// entry point's catch.
    /// </summary>
    public static GeodeticVelocityMessage DecodeGeodeticVelocity(byte[] rawData, string header)
    {
      var result = new GeodeticVelocityMessage(header, rawData[17])
      {
        LatVel = BitConverter.ToSingle(rawData, 0),
        LonVel = BitConverter.ToSingle(rawData, 4),
        AltVel = BitConverter.ToSingle(rawData, 8),
        vSigma = BitConverter.ToSingle(rawData, 12),
        Sol = rawData[16]
      };
      return result;
    }

    /// <summary>
    /// Same 18-byte shape as VG: horizontal and vertical position and velocity floats, then Sol at
    /// 16 and the trailing byte at 17.
    /// </summary>
    public static PositionVelocityRmsErrorsMessage DecodePositionVelocityRmsErrors(byte[] rawData, string header)
    {
      var result = new PositionVelocityRmsErrorsMessage(header, rawData[17])
      {
        HPos = BitConverter.ToSingle(rawData, 0),
        VPos = BitConverter.ToSingle(rawData, 4),
        HVel = BitConverter.ToSingle(rawData, 8),
        VVel = BitConverter.ToSingle(rawData, 12),
        Sol = rawData[16]
      };
      return result;
    }

    public static DilutionOfPrecision DecodeDilutionOfPrecision(byte[] rawData, string header)
    {
      // Three floats and Sol fill 13 bytes, and the last byte is trailing. At exactly 18 bytes,
      // EDop is read from bytes 13 to 16 and byte 17 is trailing. Other lengths over 14 leave EDop
      // unset.
      if (rawData.Length < 14) return null;
      var result = new DilutionOfPrecision(header, rawData.Last())
      {
        HDop = BitConverter.ToSingle(rawData, 0),
        VDop = BitConverter.ToSingle(rawData, 4),
        TDop = BitConverter.ToSingle(rawData, 8),
        Sol = rawData[12],
      };
      if (rawData.Length == 18) result.EDop = BitConverter.ToSingle(rawData, 13);
      return result;
    }

    /// <summary>
    /// Precompiled Regex
    /// </summary>
    private static readonly Regex dlRegEx = new Regex("^,(DLINK),(\\d),({.*})*@([0-9a-fA-F]{2})");
    /// <summary>
    /// The outer pattern requires ",DLINK,", one digit, any brace text, '@' and two hex digits. Its
    /// greedy .* makes group 3 span from the first '{' to the last '}' before the '@', so all link
    /// blocks arrive in one string. This lazy pattern then ends each block at its first closing
    /// brace.
    /// </summary>
    private static readonly Regex dlRegExIn = new Regex("{(.+?)}");

    /// <summary>
    /// Parses a text link-status body into the title, a one-digit count, a hex value for the
    /// constructor and a list of links. A failed TryParse leaves count or crc at 0 rather than
    /// rejecting the message.
    /// </summary>
    public static DataLinkMessage DecodeDataLinkStatus(byte[] rawData, string header)
    {
      var msg = Encoding.UTF8.GetString(rawData);
      var match = dlRegEx.Match(msg);
      if (match.Success && match.Groups.Count > 4)
      {
        var title = match.Groups[1].Value;
        byte.TryParse(match.Groups[2].Value, out byte count);
        // The last group is the two hex digits, parsed as hex under the invariant culture; for
        // example, "1F" becomes 31.
        byte.TryParse(match.Groups[match.Groups.Count - 1].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte crc);
        try
        {
          var links = ParsLinkStatus(match.Groups[3].Value);
          return new DataLinkMessage(header, crc) { Title = title, Count = count, Links = links };
        }
        catch (Exception e)
        {
          Debug.WriteLine(e);
          return null;
        }
      }
      return null;
    }

    /// <summary>
    /// Walks every {...} block in turn. The fields are port letter, decoder letter, station, last
    /// message, messages, correction messages and quality, followed by optional latency and other.
    /// For example, {A,R,0001,2,100,95,98} yields LinkId "/ser/a", DecoderId "RTCM" and an empty
    /// Latency.
    /// </summary>
    public static List<LinkInfo> ParsLinkStatus(string message)
    {
      var linskMatch = dlRegExIn.Match(message);
      var result = new List<LinkInfo>();
      while (linskMatch.Success && linskMatch.Groups.Count >= 2)
      {
        var fields = linskMatch.Groups[1].Value.Split(',');
        // A block with fewer than seven fields is skipped, but the loop still advances to the next
        // block.
        if (fields.Count() < 7)
        {
          linskMatch = linskMatch.NextMatch();
          continue;
        }
        var i = 0;
        LinkInfo item = new LinkInfo();
        // Port letters map to port paths. An unlisted letter leaves LinkId unset but still
        // consumes the field, so the later fields keep their positions.
        switch (fields[i++])
        {
          case "A": item.LinkId = "/ser/a"; break;
          case "B": item.LinkId = "/ser/b"; break;
          case "C": item.LinkId = "/ser/c"; break;
          case "D": item.LinkId = "/ser/d"; break;
          case "E": item.LinkId = "/tcp/a"; break;
          case "F": item.LinkId = "/tcp/b"; break;
          case "G": item.LinkId = "/tcp/c"; break;
          case "H": item.LinkId = "/tcp/d"; break;
          case "I": item.LinkId = "/tcp/e"; break;
          case "P": item.LinkId = "/tcpcl/a"; break;
          case "U": item.LinkId = "/usb/a"; break;
          case "L": item.LinkId = "/blt/a"; break;
          case "g": item.LinkId = "/can/a"; break;

          // дополнительные порты
          case "V": item.LinkId = "/ser/e"; break;
          case "Q": item.LinkId = "/tcpcl/b"; break;
          case "K": item.LinkId = "/blt/b"; break;
          case "i": item.LinkId = "/mdm/a"; break;
          case "j": item.LinkId = "/mdm/b"; break;
        }
        var decSymb = fields[i++];
        // An unlisted decoder letter likewise leaves DecoderId and DecoderIdType unset.
        switch (decSymb)
        {
          case "R":
            item.DecoderId = "RTCM";
            item.DecoderIdType = "RTCM";
            break;
          case "T":
            item.DecoderId = "RTCM 3.0";
            item.DecoderIdType = "RTCM3";
            break;
          case "C":
            item.DecoderId = "CMR";
            item.DecoderIdType = "CMR";
            break;
          case "J":
            item.DecoderId = "TELNEREN";
            item.DecoderIdType = "TELNEREN";
            break;
          case "W":
            item.DecoderId = "SISNeT";
            item.DecoderIdType = "SISNET";
            break;
        }
        item.StaionId = fields[i++];
        item.LastMessage = fields[i++];
        item.Messages = fields[i++];
        item.CorrMessages = fields[i++];
        item.QualityPersents = fields[i++];
        // The eighth and ninth fields are optional and become empty strings when absent; fields
        // beyond the ninth are ignored.
        item.Latency = i < fields.Count() ? fields[i++] : string.Empty;
        item.Other = i < fields.Count() ? fields[i++] : string.Empty;
        result.Add(item);
        linskMatch = linskMatch.NextMatch();
      }
      return result;
    }
    /// <summary>
    /// A ten-byte header (two bytes, then four Int16 values) is followed by ten-byte peak records.
    /// Each record holds Int16 Num, MainPeak and SecondPeak, then an Int32 DeltaRange.
    /// </summary>
    public static SpoofSjMessage DecodeSpoofSjMessage(byte[] rawData, string header)
    {
      var peaks = new List<SpoofSjMessage.PeakSj>();
      var resMessage = new SpoofSjMessage(header, rawData.Last())
      {
        Usi = rawData[0],
        Slot = rawData[1],
        Num = BitConverter.ToInt16(rawData, 2),
        Spoofed = BitConverter.ToInt16(rawData, 4),
        NoiseMean = BitConverter.ToInt16(rawData, 6),
        NoiseDeviation = BitConverter.ToInt16(rawData, 8)
      };
      var step = 10;
      var k = 10;
      byte tail = 0;
      // The loop follows the same scheme as the SA decoder with a step of 10. A single leftover
      // byte is trailing, and two to nine leftover bytes are logged and dropped. For example, 31
      // bytes gives peaks at offsets 10 and 20, and byte 30 ends the loop.
      while (k < rawData.Length)
      {
        var peak = new SpoofSjMessage.PeakSj {};
        var data = rawData.Skip(k).Take(step).ToArray();
        if (data.Length == 1)
        {
          tail = data[0];
          break;
        }
        if (data.Length < 10)
        {
          Debug.WriteLine("DecodeSpoofSaMessage Error!!!");
          break;
        }
        peak.Num = BitConverter.ToInt16(data, 0);
        peak.MainPeak = BitConverter.ToInt16(data, 2);
        peak.SecondPeak = BitConverter.ToInt16(data, 4);
        peak.DeltaRange = BitConverter.ToInt32(data, 6);
        peaks.Add(peak);
        k += step;
      }
      resMessage.Peaks = peaks.ToArray();
      return resMessage;
    }

    /// <summary>
    /// Reads a source byte, a uint time at 1 and six floats from 5 to 28, with the last byte as
    /// trailing; 30 bytes covers them all.
    /// </summary>
    public static MeteoDataMessage DecodeMeteoMessage(byte[] rawData, string header)
    {
      if (rawData.Length < 30) return null;
      var result = new MeteoDataMessage(header, rawData.LastOrDefault())
      {
        Src = rawData[0],
        Time = BitConverter.ToUInt32(rawData, 1),
        Temp = BitConverter.ToSingle(rawData, 5),
        Press = BitConverter.ToSingle(rawData, 9),
        Rh = BitConverter.ToSingle(rawData, 13),
        Pwv = BitConverter.ToSingle(rawData, 17),
        HZdt = BitConverter.ToSingle(rawData, 21),
        WZdt = BitConverter.ToSingle(rawData, 25)
      };
      return result;
    }

    /// <summary>
    /// Tests seven single bits of the flag word and returns the matching values in test order,
    /// which checks bit 3 before bit 2. Each test compares the masked value with that bit's own
    /// value, so it holds exactly when the bit is set. For example, 0x0205 gives ERR_NO_IMU_MEAS,
    /// ERR_NO_GNSS_POS and ERR_NO_STATIC_ALIGN, while bits 6 to 8 and 10 to 15 add nothing.
    /// </summary>
    public static error_flags_e[] GetErrorList(ushort errorFlags)
    {
      List<error_flags_e> errorList = new List<error_flags_e>();
      if ((errorFlags & (ushort)(1 << 0)) == 1) { errorList.Add(error_flags_e.ERR_NO_IMU_MEAS); }
      if ((errorFlags & (ushort)(1 << 1)) == 2) { errorList.Add(error_flags_e.ERR_NO_GNSS_MEAS); }
      if ((errorFlags & (ushort)(1 << 3)) == 8) { errorList.Add(error_flags_e.ERR_NO_GNSS_VEL); }
      if ((errorFlags & (ushort)(1 << 2)) == 4) { errorList.Add(error_flags_e.ERR_NO_GNSS_POS); }
      if ((errorFlags & (ushort)(1 << 4)) == 16) { errorList.Add(error_flags_e.ERR_NO_INIT); }
      if ((errorFlags & (ushort)(1 << 5)) == 32) { errorList.Add(error_flags_e.ERR_NO_CONVERGENCE); }
      if ((errorFlags & (ushort)(1 << 9)) == 0x200) { errorList.Add(error_flags_e.ERR_NO_STATIC_ALIGN); }
      return errorList.ToArray();

    }
  }
}
