namespace GeoEngine.Shapes
{
    /// <summary>
    /// The shape's own axes after the rotor: rotX is where its right (+x) points in the chunk,
    /// rotY its top (+y) and rotZ its front (+z). They are turned the same way as the vertices in
    /// MeshData.AddQuad.
    /// </summary>
    public class RotationModel
    {
        public readonly Offset3 rotor;
        public readonly Offset3 rotX;
        public readonly Offset3 rotY;
        public readonly Offset3 rotZ;

        public RotationModel(Offset3 rotor)
        {
            this.rotor = rotor;
            rotX = new Offset3(1, 0, 0).Rotate(rotor);
            rotY = new Offset3(0, 1, 0).Rotate(rotor);
            rotZ = new Offset3(0, 0, 1).Rotate(rotor);
        }
    }
}
