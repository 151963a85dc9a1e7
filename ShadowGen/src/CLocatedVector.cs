using MTV3D65;
namespace ShadowGen
{
	/// <summary>
	/// Stores a position and direction vector
	/// </summary>
	class CLocatedVector
	{
		public TV_3DVECTOR m_vPosition;
		public TV_3DVECTOR m_vDirection;
		/// <summary>
		/// Both vectors are stored exactly as passed; the direction is not normalized here.
		/// </summary>
		public CLocatedVector( TV_3DVECTOR vPosition, TV_3DVECTOR vDirection ) 
		{
			m_vPosition = vPosition;
			m_vDirection = vDirection;
		}
	}
}
