/*
 * Turns text lists of beams and stations into row objects whose Current and Stream flags report
 * changes to bindings. Each parser strips spaces, walks its regex matches in order, and numbers
 * each row by its match position. Equality ignores that number, so equal rows compare equal even
 * when their positions differ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace ParametersBuilder {
    public class TerBeam: INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string propertyName){
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private bool _current;
        public string Num { get; set; }
        public string Freq { get; set; }
        public string Rate { get; set; }
        public string Name { get; set; }
        public string Reg { get; set; }
        public string SVLong { get; set; }
        public string Access { get; set; }
        public string Elev { get; set; }
        public bool Current {
            get { return _current; }
            // Raises the change event on every set, including when the value is unchanged.
            set {
                _current = value;
                RaisePropertyChanged("Current");
            }
        }
        /// <summary>
        /// Returns an empty array when nothing matches. A null value throws on the first Replace
        /// call.
        /// </summary>
        /// <summary>
        /// The same beam when every parsed field but the list position agrees, so a list read
        /// again keeps its rows.
        /// </summary>
        public override bool Equals(object obj) {
            return obj is TerBeam b && b.Freq == Freq && b.Rate == Rate && b.Name == Name && b.Reg == Reg
                && b.SVLong == SVLong && b.Access == Access && b.Elev == Elev;
        }
        public override int GetHashCode() {
            // Uses only Name and Freq, both of which Equals compares, so equal beams hash alike; a
            // null field hashes as an empty string.
            return (Name ?? string.Empty).GetHashCode() ^ (Freq ?? string.Empty).GetHashCode();
        }
        public static TerBeam[] ParseBeamList(string value) {
            var lst = new List<TerBeam>();
            // Groups 2 to 8 are Freq, Rate, Name, a single-character Reg, SVLong, Access and Elev;
            // Elev may be empty because its group allows zero characters.
            var rx = new Regex(@"({(\d+),(\d+),([^{}]+),(\w),([^{}]+),(\d+),([^{}]*)})");
            // Stripping spaces and collapsing doubled braces lets "{{ 12, 3, Abc, E, 45, 1, 30 }}"
            // become "{12,3,Abc,E,45,1,30}", which yields Freq 12, Rate 3, Name Abc, Reg E, SVLong
            // 45, Access 1 and Elev 30.
            var md = rx.Match(value.Replace(" ", "").Replace("{{", "{").Replace("}}", "}"));
            var num = 0;
            while (md.Success) {
                if(md.Groups.Count>=8) {
                    // The position is zero-padded to two digits, so 0 gives "00", 12 gives "12"
                    // and 100 gives "100".
                    var td = new TerBeam {
                        Num = num.ToString("00"), Freq = md.Groups[2].Value, Rate = md.Groups[3].Value, Name = md.Groups[4].Value,
                        Reg = md.Groups[5].Value, SVLong = md.Groups[6].Value, Access = md.Groups[7].Value,
                    };
                if(md.Groups.Count >= 9){
                        td.Elev = md.Groups[8].Value;
                    }
                    lst.Add(td);
                }
                md = md.NextMatch(); num++;
            }
            return lst.ToArray();
        }
    }
    public class TerStation:INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string propertyName){
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private bool _stream1;
        private bool _stream2;
        public string Num { get; set; }
        public string Type { get; set; }
        public string Id { get; set; }
        public string Status { get; set; }
        public bool Stream1 { 
            get { return _stream1; }
            set {
                _stream1 = value;
                RaisePropertyChanged("Stream1");
            }
        }
        public bool Stream2 {
            get { return _stream2; }
            set {
                _stream2 = value;
                RaisePropertyChanged("Stream2");
            }
        }
        /// <summary>
        /// The same station when type, id and status agree, so a list read again keeps its rows
        /// and their stream marks.
        /// </summary>
        public override bool Equals(object obj) {
            // The position number and stream flags are ignored, so rebuilt rows match earlier ones
            // by content alone.
            return obj is TerStation s && s.Type == Type && s.Id == Id && s.Status == Status;
        }
        public override int GetHashCode() {
            return (Id ?? string.Empty).GetHashCode();
        }
        public static TerStation[] ParseStationList(string value) {
            var lst = new List<TerStation>();
            // Matches a word, exactly four digits and a word, followed by any commas. For example,
            // "A, 1234, On, B, 5678, Off" yields stations 00 (A/1234/On) and 01 (B/5678/Off).
            var rx = new Regex(@"((\w+),(\d{4}),(\w+),*)");
            var md = rx.Match(value.Replace(" ", ""));
            var num = 0;
            while(md.Success) {
                if(md.Groups.Count>=4) {
                    lst.Add(new TerStation {
                        Num = num.ToString("00"), Type = md.Groups[2].Value, Id = md.Groups[3].Value, Status = md.Groups[4].Value
                    });
                }
                md = md.NextMatch(); num++;
            }
            return lst.ToArray();
        }
    }
}
