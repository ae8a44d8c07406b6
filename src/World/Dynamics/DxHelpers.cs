namespace World.Dynamics
{
    using MathLib;
    using ScreenLib;
    using Ode;
    using mDX = Microsoft.DirectX;

    /// <summary>
    /// Provides static helper methods for managing DirectX related objects
    /// </summary>
    public class DxHelpers
    {


        #region Static methods

        #region Conversions
        /// <summary>
        /// Converts an ODE Matrix3 to its equivelant DirectX Matrix
        /// </summary>
        /// <param name="m">Ode Matrix3 to convert</param>
        /// <returns>DirectX Matrix</returns>
        public static mDX.Matrix Ode2DxMatrix(Matrix3 m)
        {
            // Copies the 3x3 rotation into the upper-left block and narrows each double to float;
            // M44 is 1, so the result is a rotation with no translation.
            mDX.Matrix out_m = new mDX.Matrix();
            out_m.M11 = (float)m.m11;
            out_m.M12 = (float)m.m12;
            out_m.M13 = (float)m.m13;
            out_m.M14 = 0;

            out_m.M21 = (float)m.m21;
            out_m.M22 = (float)m.m22;
            out_m.M23 = (float)m.m23;
            out_m.M24 = 0;

            out_m.M31 = (float)m.m31;
            out_m.M32 = (float)m.m32;
            out_m.M33 = (float)m.m33;
            out_m.M34 = 0;

            out_m.M41 = 0;
            out_m.M42 = 0;
            out_m.M43 = 0;
            out_m.M44 = 1;

            return out_m;
        }

        /// <summary>
        /// Converts a DirectX Matrix to its ODE Matrix3 equivalent
        /// </summary>
        /// <param name="dxM">DirectX Matrix</param>
        /// <returns>ODE Matrix3</returns>
        public static Matrix3 Dx2OdeMatrix3(mDX.Matrix dxM)
        {
            // Only the upper-left 3x3 block is read; translation and the fourth row and column of
            // the DirectX matrix are discarded.
            Matrix3 m = new Matrix3();
            m.m11 = dxM.M11;
            m.m12 = dxM.M12;
            m.m13 = dxM.M13;

            m.m21 = dxM.M21;
            m.m22 = dxM.M22;
            m.m23 = dxM.M23;

            m.m31 = dxM.M31;
            m.m32 = dxM.M32;
            m.m33 = dxM.M33;

            return m;
        }        

        /// <summary>
        /// Converts an ODE Quaternion to its DirectX Quaternion equivalent
        /// </summary>
        /// <param name="odeQ">Ode quaternion to convert</param>
        public static mDX.Quaternion  Ode2DxQuaternion(Quaternion odeQ)
        {
            // The DirectX constructor takes components in X, Y, Z, W order, so W must be passed
            // last even though ODE stores it separately.
            mDX.Quaternion dxQ = new mDX.Quaternion((float)odeQ.X,(float)odeQ.Y,(float)odeQ.Z,(float)odeQ.W);       
            return dxQ;
        }

        /// <summary>
        /// Converts a DirectX Quaternion to its Ode Quaternion equivalent
        /// </summary>
        /// <param name="dxQ">DirectX quaternion to convert</param>
        public static Ode.Quaternion Dx2OdeQuaternion(mDX.Quaternion dxQ)
        {
            // W is assigned explicitly because the ODE quaternion's component order differs from
            // the DirectX constructor's.
            Ode.Quaternion odeQ = new Ode.Quaternion();
            odeQ.W = dxQ.W;
            odeQ.X = dxQ.X;
            odeQ.Y = dxQ.Y;
            odeQ.Z = dxQ.Z;

            return odeQ;
        }

        /// <summary>
        /// Converts an ODE Vector3 to its DirectX vector equivalent
        /// </summary>
        /// <param name="odeV">ODE Vector to convert</param>
        public static mDX.Vector3 Ode2DxVector3(Ode.Vector3 odeV)
        {
            return new mDX.Vector3((float)odeV.X, (float)odeV.Y, (float)odeV.Z);
        }

        /// <summary>
        /// Converts a DirectX Vector3 to its ODE Vector3 equivalent
        /// </summary>
        /// <param name="dxV">Directx vector to convert</param>
        public static Ode.Vector3 Dx2OdeVector3(mDX.Vector3 dxV)
        {
            return new Ode.Vector3(dxV.X, dxV.Y, dxV.Z);
        }
  

        #endregion Conversions

        /// <summary>
        /// Gets a world transformation matrix for a Geom object
        /// </summary>
        public static mDX.Matrix GetTransform(Ode.Geom geom)        {
            mDX.Vector3 position = Ode2DxVector3(geom.Position);
            mDX.Quaternion rotation = Ode2DxQuaternion(geom.Rotation.ToQuaternion());

            // DirectX uses row vectors, so rotation times translation rotates first and then moves
            // to the geom position.
            return mDX.Matrix.RotationQuaternion(rotation) * mDX.Matrix.Translation(position);
        }
        
        #endregion Static methods

    
    }

}
