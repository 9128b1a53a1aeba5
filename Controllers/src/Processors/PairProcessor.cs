/*
 * Drives Bluetooth pairing and unpairing between a modem session and a GNSS receiver port, then
 * polls until the result is confirmed. The public Pair, Unpair, PairSigma and UnpairSigma calls
 * lead into two private workers. These fill DestAddr and BltPin from the receiver, switch the
 * session's command mode, run the inherited Process state machine and, if it reaches Completed,
 * start a repeating check. The workers and the check methods share _check, _checkCounter and
 * _cancellationTokenSource, and a worker returns whatever the last check left in _check. Progress,
 * errors and completion reach observers through _pairMonitor.
 */
using System;
using System.Threading;
using Communication.Radio;
using Utilities;
using System.Threading.Tasks;

namespace Controllers.Processors
{
    public class PairProcessor: Modem.PairProcess, IPairProcessor
    {
        private readonly GnssModem.IGnssModem _gnssModem;
        private readonly string _ownAddress;
        private int _checkCounter;
        /// <summary>
        /// Written by every check try and reset at the start of Pair and PairSigma; both workers
        /// return it.
        /// </summary>
        private bool _check;
        /// <summary>
        /// Channel address read from the receiver port before pairing; if the state machine does
        /// not complete, Pair sends it back to the port and clears it.
        /// </summary>
        private string _cashChanAddr;

        /// <summary>
        /// The session address is used only while Pairing is true, trimmed and with colons removed,
        /// so " A1:B2 " becomes "A1B2"; when unpairing the receiver is sent Constants.EmptyAddr
        /// instead.
        /// </summary>
        protected string OwnAddress
        {
            get
            {
                return Pairing ? _ownAddress.Trim().Replace(":", string.Empty) : Communication.Radio.Constants.EmptyAddr;
            }
        }

        /// <summary>
        /// Receiver port letter passed to every GNSS modem call in this class; the constructor
        /// always overwrites the 'a' default.
        /// </summary>
        protected char _blt = 'a';
        private readonly PairObservable _pairMonitor = new PairObservable();
        /// <summary>
        /// Replaced at each check start and set to null by CancelCheking or by the check's finally
        /// block, so after a check ends it stays null until the next start.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();


        /// <summary>
        /// The session address is read once here, so OwnAddress does not see later changes to the
        /// session.
        /// </summary>
        public PairProcessor(GnssModem.IGnssModem gnssModem, IModemSession session, char blt, IModemCommander commander = null):base(session)
        {
            _gnssModem = gnssModem;
            _ownAddress = session.OwnAddress;
            _blt = blt;
        }


        public async Task<bool> Pair()
        {
            return await Pair(true);
        }

        public async Task<bool> PairSigma()
        {
            return await PairSigma(true);
        }

        /// <summary>
        /// An early failure notifies an error, completes the monitor and returns false before the
        /// session's command mode is touched. The failures are fewer than two values for address
        /// and PIN, an empty own address, or a refused address send.
        /// </summary>
        private async Task<bool> Pair(bool pair)
        {
            Pairing = pair;
            _check = false;
            // Saved before the own address is sent, so the port can be restored if the state
            // machine does not complete.
            _cashChanAddr = await _gnssModem.GetChanAddrAsync(_blt);
            var ba = await _gnssModem.GetBltAddrAndPinAsync();
            if (ba.Length < 2)
            {
                _pairMonitor.NotifyError(new DravirixNetException(LocalResources.Properties.Resources.ReceiverBluetoothPortError));
                _pairMonitor.NotifyCompleted();
                return false;
            }

            DestAddr = ba[0];
            BltPin = ba[1];

            // The empty check comes first, so an empty session address fails without contacting
            // the receiver.
            if (string.IsNullOrEmpty(_ownAddress) || !await _gnssModem.OwnAddressSendAsync(_blt, OwnAddress))
            {
                _pairMonitor.NotifyError(new DravirixNetException(LocalResources.Properties.Resources.ReceiverModemBluetoothPortError));
                _pairMonitor.NotifyCompleted();
                return false;
            }
            
            
            // Command mode is cycled off and then on before the state machine runs, and
            // PairingWaiting records the pending operation, port, model and time on the GNSS
            // modem.
            await Session.CmdModeOff();
            await Session.CmdModeOn();
            Session.SetWaitUsbBltReboot();
            _gnssModem.PairingWaiting = new GnssModem.PairingWaiting
            {
                IsPairing = pair,
                IsWaiting = true,
                ModemModel = Session.Info.DefaultName,
                BltPort = _blt,
                LastTime = DateTime.Now
            };
            // The State left by Process decides between checking the result and restoring the
            // cached channel address.
            await Process();
            // For non-MCU sessions command mode is switched off again once the state machine ends.
            if (!Session.IsMcu) 
            {
                await Session.CmdModeOff();
            }
            if (State == PairingState.Completed)
            {
                // For SffUsb and UhfUsb modems the worker waits for the reboot and stores
                // IsRebooting. If the session is still waiting to reconnect, it returns true at
                // once, skips the check and leaves PairingWaiting set.
                if (Session.Model == ModemType.SffUsb || Session.Model == ModemType.UhfUsb)
                {
                    await Session.WaitJLinkRebootProcess();
                    _gnssModem.PairingWaiting = new GnssModem.PairingWaiting
                    {
                        IsPairing = pair,
                        IsWaiting = true,
                        ModemModel = Session.Info.DefaultName,
                        BltPort = _blt,
                        LastTime = DateTime.Now,
                        IsRebooting = Session.IsWaitingReconnect
                    };
                    if (Session.IsWaitingReconnect) return true;
                }
                await StartCheking();
                // Only a confirmed check clears PairingWaiting, by replacing it with a default
                // instance.
                if (_check)
                {
                    _gnssModem.PairingWaiting = new GnssModem.PairingWaiting();
                }
            }
            else
            {
                // If a channel address was read, it is written back to the port and the cache is
                // cleared.
                if (_cashChanAddr != null)
                {
                    await _gnssModem.OwnAddressSendAsync(_blt, _cashChanAddr);
                    _cashChanAddr = null;
                }
            }
            
            // _check is false when no check was done in this call.
            return _check;

        }
        /// <summary>
        /// Unlike Pair, reads address and PIN only when pairing and clears them when unpairing. It
        /// sends no own address, sets no PairingWaiting and restores no cached address. A completed
        /// state machine is confirmed through Session.GetBltInfo.
        /// </summary>
        private async Task<bool> PairSigma(bool pair)
        {
            Pairing = pair;
            _check = false;
            DestAddr = string.Empty;
            BltPin = string.Empty;
            if (Pairing)
            {
                var ba = await _gnssModem.GetBltAddrAndPinAsync();
                if (ba.Length < 2)
                {
                    _pairMonitor.NotifyError(
                        new DravirixNetException(LocalResources.Properties.Resources.ReceiverBluetoothPortError));
                    _pairMonitor.NotifyCompleted();
                    return false;
                }

                DestAddr = ba[0];
                BltPin = ba[1];
            }
            
            await Session.CmdModeOff();
            await Session.CmdModeOn();
            await Process();
            if (!Session.IsMcu) 
            {
                await Session.CmdModeOff();
            }
            if (State == PairingState.Completed)
            {
                await StartSigmsCheking();
            }

            return _check;

        }

        public IDisposable Subscribe(IObserver<IPairingStatus> observer)
        {
            return _pairMonitor.Subscribe(observer);
        }

        public async Task<bool> Unpair()
        {
            return await Pair(false);
        }
        public async Task<bool> UnpairSigma()
        {
            return await PairSigma(false);
        }

        /// <summary>
        /// Publishes the state and LastCommand to observers before delegating, so subscribers see
        /// each state for which a command is requested.
        /// </summary>
        public override ModemCommand GetNextCommand(PairingState state)
        {
            _pairMonitor.Notify(new PairingStatus()
            {
                ModemState = state,
                Pairing = Pairing,
                Command = LastCommand
            });
            return base.GetNextCommand(state);
        }

        /// <summary>
        /// A second call finds the field null and returns without doing anything; outside callers
        /// can use it to stop a running check early.
        /// </summary>
        public void CancelCheking()
        {
            if (_cancellationTokenSource == null)
                return;
            TaskUtilities.CancelToken(_cancellationTokenSource);
            _cancellationTokenSource = null;
        }

        /// <summary>
        /// Resets the counter, creates a fresh token and hands CheckPair to TaskUtilities.Run with
        /// a five-second interval. CheckPair cancels that token after a success or the tenth try.
        /// Cancellation and other exceptions are only logged, so the caller reads the outcome from
        /// _check.
        /// </summary>
        private async Task StartCheking()
        {
            _checkCounter = 0;
            _cancellationTokenSource = new CancellationTokenSource();
            try
            {
                await TaskUtilities.Run(async () => { await CheckPair(Pairing); },
                    TimeSpan.FromSeconds(5), _cancellationTokenSource.Token);
            }
            catch (TaskCanceledException ex)
            {
                Logger.TraceError(ex);
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex);
            }
            finally
            {
                // CancelCheking may already have cleared the field, in which case nothing is left
                // to dispose.
                if (_cancellationTokenSource != null)
                {
                    _cancellationTokenSource.Dispose();
                    _cancellationTokenSource = null;
                }
            }
        }

        private async Task CheckPair(bool pair)
        {
            // _checkCounter is reset when a check starts, so the ten-try limit counts the tries
            // of the current check only.
            _checkCounter++;
            _pairMonitor.Notify(new PairingStatus
            {
                IsChecking = true,
                Pairing = pair
            });
            // A pairing check looks for OwnAddress at the receiver, while an unpairing check asks
            // whether port _blt is off.
            _check = Pairing
                ? await _gnssModem.CheckBltAsync(OwnAddress)
                : await _gnssModem.CheckBltOffAsync(_blt);
            // Example: success on try 3 cancels the loop and notifies completion. Ten failed tries
            // cancel it with PairingError or UnpairingError, and _check stays false.
            if (_check || _checkCounter >= 10)
            {
                CancelCheking();
                if (_check)
                {
                    _pairMonitor.NotifyCompleted();
                }
                else
                {
                    _pairMonitor.NotifyError(
                        new DravirixNetException(Pairing ? LocalResources.Properties.Resources.PairingError : LocalResources.Properties.Resources.UnpairingError));
                }
            }

        }

        /// <summary>
        /// Same loop as StartCheking, but each try runs CheckSigmaPair.
        /// </summary>
        private async Task StartSigmsCheking()
        {
            _checkCounter = 0;
            _cancellationTokenSource = new CancellationTokenSource();
            try
            {
                await TaskUtilities.Run(async () => { await CheckSigmaPair(Pairing); },
                    TimeSpan.FromSeconds(5), _cancellationTokenSource.Token);
            }
            catch (TaskCanceledException ex)
            {
                Logger.TraceError(ex);
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex);
            }
            finally
            {
                if (_cancellationTokenSource != null)
                {
                    _cancellationTokenSource.Dispose();
                    _cancellationTokenSource = null;
                }
            }
        }

        private async Task CheckSigmaPair(bool pair)
        {
            _checkCounter++;
            _pairMonitor.Notify(new PairingStatus
            {
                IsChecking = true,
                Pairing = pair
            });
            // Unlike CheckPair, the result comes from the session's Bluetooth info for both
            // pairing and unpairing.
            _check = await Session.GetBltInfo();
            if (_check || _checkCounter >= 10)
            {
                CancelCheking();
                if (_check)
                {
                    _pairMonitor.NotifyCompleted();
                }
                else
                {
                    _pairMonitor.NotifyError(
                        new DravirixNetException(Pairing ? LocalResources.Properties.Resources.PairingError : LocalResources.Properties.Resources.UnpairingError));
                }
            }

        }
    }
}
