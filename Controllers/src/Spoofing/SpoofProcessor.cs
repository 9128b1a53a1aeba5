/*
 * Receives "sj" messages from a GNSS session through a dataflow block and keeps the latest decoded
 * message for each Usi and slot pair. For each message it finds stale stored slots between the
 * previous and current slot of that Usi, drops them, and forwards the message and those slots to
 * MessageProcessor. LinkToSession resets all state and starts the wait timer. IsExpired then
 * reports whether no first message arrived, or messages stopped, within ten seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

using Gnss;
using DorvoTor;
using DorvoTor.Enums;
using DorvoTor.Interfaces;
using DorvoTor.Messages;

namespace Controllers.Spoofing {
	public class SpoofProcessor : NonEpochStreamer {
		public bool 		IsProcessing {
			get { return _isProcessing; }
			set {
				_isProcessing = value;
				RaisePropertyChanged( "IsProcessing" );
			}
		}
		public bool 		IsWaiting {
			get { return _isWaiting; }
			set {
				_isWaiting = value;
				RaisePropertyChanged( "IsWaiting" );
			}
		}
		public override DateTime LastMessage {
			get { return _lastMessage; }
			protected set {
				_lastMessage = value;
				RaisePropertyChanged( "LastMessage" );
			}
		}
		public string 			Error {
			get { return _error; }
			set {
				_error = value;
				RaisePropertyChanged( "Error" );
			}
		}

		public List<SpoofSjMessage> 	Decoded { get; } = new List<SpoofSjMessage>();
		public IGnssMessageProcessor 	MessageProcessor { get; set; }

		/// <summary>
		/// Links a new ActionBlock that only gets non-null messages typed "sj" and completes with
		/// the session; disposing the returned link detaches it.
		/// </summary>
		protected override IDisposable LinkBlock( IGnssSession session ) {
			LastMessage = new DateTime();
			ActionBlock = new ActionBlock<IGnssMessage>( ( x ) => { ProcessMessage( x ); } );
			return session.LinkNonEpochFilteredMessageBlock( ActionBlock, new DataflowLinkOptions { PropagateCompletion = true },
				x => x != null && (x.MessType != null && x.MessType == "sj") );
		}

		/// <summary>
		/// Replaces any stored message with the same Usi and Slot, so each pair is held at most
		/// once.
		/// </summary>
		public void AddDecodedMessage( SpoofSjMessage sJ ) {
			SpoofSjMessage m = Decoded.FirstOrDefault( m1 => m1.Usi == sJ.Usi && m1.Slot == sJ.Slot );
			if( m != null ) Decoded.Remove( m );
			Decoded.Add( sJ );
		}

		/// <summary>
		/// Walks slots from waitSlot up to curSlot, excluding curSlot and wrapping past 5 to 0,
		/// collecting slots still stored for that Usi. For example, waitSlot 5 and curSlot 1 check
		/// 5 and 0.
		/// </summary>
		public IEnumerable<byte> GetMissedSlots( byte usi, byte curSlot, byte waitSlot ) {
			var missedList = new List<byte>();
			while( waitSlot != curSlot ) {
				if( waitSlot > 5 ) waitSlot = 0;
				if( waitSlot == curSlot ) break;
				SpoofSjMessage m = Decoded.FirstOrDefault( m1 => m1.Usi == usi && m1.Slot == waitSlot );
				if( m != null ) missedList.Add( m.Slot );
				waitSlot++;
			}
			return missedList;
		}

		public void ClearMissedMessages( byte usi, IEnumerable<byte> slotsToDel ) {
			foreach( SpoofSjMessage m in Decoded.Where( m1 => m1.Usi == usi &&
				slotsToDel.Contains( m1.Slot ) ).ToList() ) {
				Decoded.Remove( m );
			}
		}

		public SpoofSjMessage GetDecoded( byte usi, byte slot ) {
			return Decoded.FirstOrDefault( d => d.Usi == usi && d.Slot == slot );
		}

		/// <summary>
		/// Runs the base handling first; the message processed here is the base's LastSpoofMessage,
		/// not the argument.
		/// </summary>
		protected override void ProcessMessage( IGnssMessage message ) {
			base.ProcessMessage( message );
			if( message.MessType == "sj" ) {
				IsWaiting = false;
				LastMessage = DateTime.Now;
				ProcessSjMessage( LastSpoofMessage );
			}
		}

		/// <summary>
		/// Last slot seen per Usi, used to find where the skipped range starts.
		/// </summary>
		private readonly Dictionary<byte, byte> _previousSj = new Dictionary<byte, byte>();

		private void ProcessSjMessage( SpoofSjMessage message ) {
			// On the first message for a Usi the walk starts just after its own slot, covering the
			// whole cycle.
			byte startMiss = _previousSj.ContainsKey( message.Usi ) ? _previousSj[message.Usi] : message.Slot;
			startMiss = (byte)(startMiss + 1);

			// The stale slots are collected before the new message is stored.
			IEnumerable<byte> slotsToDel = GetMissedSlots( message.Usi, message.Slot, startMiss );

			AddDecodedMessage( message );
			// Stored slots are removed only once a previous slot is known for this Usi.
			if( _previousSj.ContainsKey( message.Usi ) ) {
				ClearMissedMessages( message.Usi, slotsToDel );
			}
			MessageProcessor.ProcessMessage( message, slotsToDel );
			_previousSj[message.Usi] = message.Slot;
		}

		protected override TimeSpan 	ExpiredTimeSpan { get; } = TimeSpan.FromSeconds(10);
		/// <summary>
		/// Expired when still waiting for a first message 10 s after linking, or when 10 s pass
		/// after the last message.
		/// </summary>
		public override bool 			IsExpired {
			get {
				if( IsWaiting && DateTime.Now - _started > ExpiredTimeSpan ) return true;
				if( IsLinked && LastMessage != new DateTime() && DateTime.Now - LastMessage > ExpiredTimeSpan ) return true;
				return false;
			}
		}

		/// <summary>
		/// Left empty; LastMessage is set in ProcessMessage instead.
		/// </summary>
		protected override void SetLastTime() { }

		/// <summary>
		/// Clears decoded and per-Usi state before linking, so a new session starts with no
		/// missed-slot history.
		/// </summary>
		public override async Task LinkToSession(IGnssSession session) {
			Decoded.Clear();
			LastMessage = new DateTime();
			_previousSj.Clear();
			await base.LinkToSession( session );
			IsProcessing = IsLinked;
			IsWaiting = true;
			_started = DateTime.Now;
		}

		public override async Task Complete() {
			await CompleteAction();
			Unlink();
			IsProcessing = false;
			IsWaiting = false;
		}

		public async Task Stop() {
			await base.Complete();
		}

		private bool 	_isProcessing;
		private bool 	_isWaiting;
		private DateTime _started;
		private DateTime _lastMessage;
		private string	_error;
	}
}
