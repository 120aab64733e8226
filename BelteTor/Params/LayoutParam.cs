using System;
using System.Collections.Generic;
using System.Windows;

namespace BelteTor
{
    /// <summary>
    /// One entry of a keyboard's key table (KeyUnitArray). The index in the table is the key's place
    /// on screen; PositionPoints is filled when the keyboard lays the keys out.
    /// </summary>
    public class KeyUnit
    {
        public KeyUnit(int id, double x = 0, double y = 0)
        {
            Id = id;
            X = x;
            Y = y;
        }

        public int Id { get; set; }

        /// <summary>
        /// The key id under the name the key-string tables read it.
        /// </summary>
        public int Value
        {
            get { return Id; }
            set { Id = value; }
        }

        /// <summary>
        /// Name of the key shown on screen.
        /// </summary>
        public string KeyString { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public List<Point> PositionPoints { get; set; } = new List<Point>();
    }

    /// <summary>
    /// A key of the device's HID input report (HidKeyMap, GetHidKeyParam). KeyId is negative when a
    /// report matches no key.
    /// </summary>
    public class HidKeyParameter
    {
        public HidKeyParameter(int keyId, bool isKeyDown, byte hidCode)
        {
            KeyId = keyId;
            IsKeyDown = isKeyDown;
            HidCode = hidCode;
        }

        public int KeyId { get; set; }

        public bool IsKeyDown { get; set; }

        public byte HidCode { get; set; }
    }

    /// <summary>
    /// Where a mouse button's label is drawn on the product picture (LabelPositions).
    /// </summary>
    public class ButtonLablePosition
    {
        public ButtonLablePosition(int id, int keyId, int width, HorizontalAlignment alignment)
        {
            Id = id;
            KeyId = keyId;
            Width = width;
            Alignment = alignment;
        }

        public int Id { get; set; }

        public int KeyId { get; set; }

        public int Width { get; set; }

        public HorizontalAlignment Alignment { get; set; }

        public Rect LabelRect { get; set; }

        public Point TextPoint { get; set; }

        public Point BigPoint { get; set; }

        public Point SmallPoint { get; set; }

        public Point[] LinePoints { get; set; }
    }

    /// <summary>
    /// The language id of a button's name.
    /// </summary>
    public class ButtonIdString
    {
        public ButtonIdString(int keyId, int langId)
        {
            KeyId = keyId;
            LangId = langId;
        }

        public int KeyId { get; set; }

        public int LangId { get; set; }
    }

    /// <summary>
    /// Shape of a product's audio visualizer effect.
    /// </summary>
    public class AudiovisualDataParam
    {
        public AudiovisualDataParam(int step, int level, float ratio)
        {
            Step = step;
            Level = level;
            Ratio = ratio;
        }

        public int Step { get; set; }

        public int Level { get; set; }

        public float Ratio { get; set; }
    }

    /// <summary>
    /// A stored sensor calibration (ISensorCalibrate.CalibrationParams).
    /// </summary>
    [Serializable]
    public class CalibrationParam
    {
        public CalibrationParam(string name, byte liftedDistance, byte landingDistance, byte[] caliData, bool isDefault)
        {
            Name = name;
            LiftedDistance = liftedDistance;
            LandingDistance = landingDistance;
            CaliData = caliData;
            IsDefault = isDefault;
        }

        public string Name { get; set; }

        public byte LiftedDistance { get; set; }

        public byte LandingDistance { get; set; }

        public byte[] CaliData { get; set; }

        public bool IsDefault { get; set; }
    }
}
