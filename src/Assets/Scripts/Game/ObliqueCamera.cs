/*
 * Holds a Camera's settings in serialized fields and copies them onto it before every cull, in the
 * editor too. It then replaces the camera's projection with an off-centre perspective frustum
 * shifted by PlaneDistortion. Awake finds or adds the Camera and makes it non-editable, so changes
 * go through this component; OnDestroy makes it editable again. Everything is reapplied in
 * OnPreCull, so most setters only store values.
 */
using UnityEngine;

namespace Game
{
	[ExecuteInEditMode]
	public class ObliqueCamera : MonoBehaviour
	{
		[SerializeField, HideInInspector] 
		private Camera m_Camera;

		[SerializeField]
		private float m_Depth;
		
		[SerializeField] 
		private RenderTexture m_TargetTexture;

		[SerializeField]
		private bool m_HDR;

		[SerializeField] 
		private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		
		[SerializeField] 
		private Color m_Background = new Color(48.0f / 255.0f, 76.0f / 255.0f, 123.0f / 255.0f);
		
		[SerializeField] 
		private LayerMask m_CullingMask = -1;
		
		[Range(1.0f, 179.0f)]
		[SerializeField] 
		private float m_FieldOfView = 60.0f;

		[SerializeField] 
		private float m_NearClipPlane = 0.3f;
		
		[SerializeField] 
		private float m_FarClipPlane = 1000.0f;
		
		[SerializeField]
		private Vector2 m_PlaneDistortion = Vector2.zero;
		
		[SerializeField] private Rect m_ViewportRect = new Rect(0, 0, 1.0f, 1.0f);
		
		[SerializeField] 
		private RenderingPath m_RenderingPath = RenderingPath.UsePlayerSettings;

		[SerializeField] private bool m_OcclusionCulling = true;
		
		public Vector2 PlaneDistortion
		{
			get { return m_PlaneDistortion; }
			set { m_PlaneDistortion = value; }
		}

		public Rect ViewportRect
		{
			get { return m_ViewportRect; }
			// The rect is also written to the camera at once rather than waiting for the next
			// OnPreCull.
			set { m_ViewportRect = value; m_Camera.rect = value; }
		}

		void Awake()
		{
			if (m_Camera == null)
			{
				m_Camera = GetComponent<Camera>();
			}

			if (m_Camera == null)
			{
				m_Camera = gameObject.AddComponent<Camera>();
			}			

			m_Camera.hideFlags = HideFlags.NotEditable;
		}

		void OnDestroy()
		{
			m_Camera.hideFlags = HideFlags.None;
		}
		
		void OnPreCull() 
		{ 
			m_Camera.depth = m_Depth;
			m_Camera.targetTexture = m_TargetTexture;
			m_Camera.allowHDR = m_HDR;
			m_Camera.clearFlags = m_ClearFlags;
			m_Camera.backgroundColor = m_Background;
			m_Camera.cullingMask = m_CullingMask;
			m_Camera.fieldOfView = m_FieldOfView;
			m_Camera.nearClipPlane = m_NearClipPlane;
			m_Camera.farClipPlane = m_FarClipPlane;
			m_Camera.rect = m_ViewportRect;
			m_Camera.renderingPath = m_RenderingPath;
			m_Camera.useOcclusionCulling = m_OcclusionCulling;
			ApplyProjection();
		}
		
		public void ApplyProjection()
		{
			GL.modelview = Matrix4x4.identity;
			
			// Height of the near-plane window from the vertical field of view: 60 degrees at a
			// near plane of 0.3 gives 2 × tan(30°) × 0.3 ≈ 0.346.
			float frustumHeight = 2.0f * Mathf.Tan(m_Camera.fieldOfView * 0.5f * Mathf.Deg2Rad) * m_Camera.nearClipPlane;
			float frustumWidth = frustumHeight * m_Camera.aspect;

			// With zero distortion the window spans −w/2 to w/2 and −h/2 to h/2. Raising x shifts
			// it left, e.g. an x of 0.5 gives left −w and right 0, while raising y shifts it up.
			float xOffset = (-PlaneDistortion.x - 0.5f) * frustumWidth;
			float yOffset = -(0.5f - PlaneDistortion.y) * frustumHeight;

			Matrix4x4 matrixProj = GetPerspectiveMatrix(
				xOffset,				// Left
				yOffset + frustumHeight,// Top
				xOffset + frustumWidth, // Right
				yOffset,				// Bottom
				m_Camera.nearClipPlane,	// Near
				m_Camera.farClipPlane	// Far
			);
			
			m_Camera.projectionMatrix = matrixProj;
		}

		/// <summary>
		/// Builds the standard off-axis perspective matrix for a camera looking down −z, with depth
		/// mapped to −1..1 and entries indexed [row, column]; the last row copies −z into w for the
		/// perspective divide.
		/// </summary>
		private static Matrix4x4 GetPerspectiveMatrix(float argLeft, float argTop, float argRight, float argBottom, float argNear, float argFar)
		{
			Matrix4x4 matrix = new Matrix4x4();
			
			float width = argRight - argLeft;
			float height = argTop - argBottom;
			float depth = argFar - argNear;
			
			matrix[0, 0] = 2.0f * argNear / width;
			matrix[0, 1] = 0.0f;
			matrix[0, 2] = (argLeft + argRight) / width;
			matrix[0, 3] = 0.0f;
			
			matrix[1, 0] = 0.0f;
			matrix[1, 1] = 2.0f * argNear / height;
			matrix[1, 2] = (argBottom + argTop) / height;
			matrix[1, 3] = 0.0f;
			
			matrix[2, 0] = 0.0f;
			matrix[2, 1] = 0.0f;
			matrix[2, 2] = -(argNear + argFar) / depth;
			matrix[2, 3] = -(2.0f * argNear * argFar) / depth;
			
			matrix[3, 0] = 0.0f;
			matrix[3, 1] = 0.0f;
			matrix[3, 2] = -1.0f;
			matrix[3, 3] = 0.0f;

			return matrix;
		}
	}
}
