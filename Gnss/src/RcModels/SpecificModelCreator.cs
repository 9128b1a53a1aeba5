using System.Text.RegularExpressions;

namespace Gnss.RcModels
{
    /// <summary>
    /// Builds the model class for a receiver model name ("TRIUMPH3") or board name
    /// ("TRE_DUO_IMU"), with the ports RcModelPropertiesCreator gives that name.
    /// </summary>
    public static class SpecificModelCreator
    {
        /// <summary>
        /// A board version suffix such as the "_10" of "TRIUMPH2_10".
        /// </summary>
        private static readonly Regex _boardVersion = new Regex(@"_\d+$");

        /// <summary>
        /// Names are matched without regard to case or surrounding blanks; a name that is not
        /// known as it stands is tried again without a trailing board version. Names with no
        /// class of their own get the base traits under their RcModel member, and unknown names
        /// get RcModel.Unknown; the result is never null.
        /// </summary>
        public static ISpecificModel Create(string modelOrBoard)
        {
            var name = (modelOrBoard ?? string.Empty).Trim().ToUpperInvariant();
            var model = CreateKnown(name);
            if (model != null) return model;

            var board = _boardVersion.Replace(name, string.Empty);
            model = board != name ? CreateKnown(board) : null;
            return model ?? new ModelOnly(RcModelPropertiesCreator.Create(name), RcModel.Unknown);
        }

        private static ISpecificModel CreateKnown(string name)
        {
            var properties = RcModelPropertiesCreator.Create(name);
            switch (name)
            {
                case "ALPHA":
                    return new AlphaGnssReceiver(properties);
                case "ALPHA2":
                    return new Alpha2Decorator(properties);
                case "DELTA":
                    return new DeltaDecorator(properties);
                case "DELTA_S":
                    return new DeltaSGnssReceiver(properties);
                case "DELTA_3S":
                    return new Delta3SGnssReceiver(properties);
                case "DELTA_SM":
                    return new DeltaSmGnssReceiver(properties);
                case "DELTA_DMI":
                    return new DeltaDmiGnssReceiver(properties);
                case "SIGMA":
                    return new SigmaGnssReceiver(properties);
                case "SIGMA_S":
                    return new SigmaSGnssReceiver(properties);
                case "SIGMA_DMI":
                    return new SigmaDmiGnssReceiver(properties);
                case "TRIUMPH3":
                    return new Triumph3GnssReceiver(properties);
                case "OMEGA":
                case "OMEGA2":
                case "OMEGA3":
                    return new OmegaGnssReceiver(properties);
                case "TRIUMPH_1MP":
                    return new Triumph1_Mp(properties);
                case "PULSER_ONE":
                    return new Pulser_One(properties);
                case "GISMORE":
                    return new GisMoreGnssReceiver(properties);
                case "RS_S":
                    return new RsSReceiver(properties);
                case "TRE_DUO_IMU":
                    return new TreDuoImuGnssReceiver(properties);
                case "TR_3S_DUO":
                    return new Tr3sDuoGnssReceiver(properties);
                // Linux OEM boards.
                case "TRE_3L":
                case "TRE_3S":
                case "TR_SL4":
                    return new OemLinuxGnssReceiver(properties);
                case "TRIUMPH1":
                    return new ModelOnly(properties, RcModel.Tr1);
                case "TRIUMPH2":
                    return new ModelOnly(properties, RcModel.Tr2);
                case "TRIUMPH4":
                    return new ModelOnly(properties, RcModel.Tr4);
                case "TRIUMPH_1M":
                    return new ModelOnly(properties, RcModel.Tr1M);
                case "TRIUMPH_3NR":
                    return new ModelOnly(properties, RcModel.Tr3Nr);
                case "TR_3SI":
                    return new ModelOnly(properties, RcModel.Tr3Si);
                default:
                    return null;
            }
        }

        /// <summary>
        /// A model known only by its RcModel member, with the base traits.
        /// </summary>
        private class ModelOnly : SpecificModelBase
        {
            private readonly RcModel _model;

            public ModelOnly(RcModelProperties properties, RcModel model)
                : base(properties)
            {
                _model = model;
            }

            protected override RcModel RcModel => _model;
        }
    }
}
