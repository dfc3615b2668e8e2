/*
 * Draws bevelled frames with GDI+ around a rectangle, a circle and a bar with round ends, plus an
 * outline with rounded corners. Each bevel routine gets a four-color palette from GetInOutColor.
 * It paints two bands, each em wide, outside the shape, then fills the shape itself with bc. Order
 * matters: each fill paints over part of the one before it, so the bands appear only through the
 * successive insets.
 */
using System.Drawing;

namespace View {
	class GP {
		/// <summary>
		/// Derives dark (33% of each channel) and mid (66%) shades from fc. For example, R 200
		/// gives 66 and 132. If in is true the order is dark, black, mid, fc. Otherwise it is mid,
		/// fc, dark, black. Indices 0 and 1 color the outer and inner top-left bands, and 2 and 3
		/// the inner and outer bottom-right bands.
		/// </summary>
		static Color[] GetInOutColor ( Color	fc, bool	@in ) {
			Color[] c = null;
			int r = (int)( (double)fc.R * 0.33f );
			int g = (int)( (double)fc.G * 0.33f );
			int b = (int)( (double)fc.B * 0.33f );
			if ( @in ) {
				c = new Color[4];
				c[0] = Color.FromArgb(r,g,b);
				c[1] = Color.Black ;
				c[2] = Color.FromArgb((r<<1), (g<<1), (b<<1) );
				c[3] = fc ;
			}
			else {
				c = new Color[4];
				c[0] = Color.FromArgb((r<<1), (g<<1), (b<<1) );
				c[1] = fc ;
				c[2] = Color.FromArgb(r,g,b);
				c[3] = Color.Black ;
			}
			return c;
		}
		public static void CurveRect( Graphics g, RectangleF r, float wid, float curve, Color bc ) {
			Pen p = new Pen( bc, wid );
			// Each straight edge is shortened by about curve at both ends, leaving room for the
			// corner arcs.
			g.DrawLine( p, (float)( r.X + curve - 1 ), r.Y, (float)( r.Right - curve + 2 ), r.Y );
			g.DrawLine ( p, r.X, (float)( r.Y + curve -1 ), r.X, (float)( r.Bottom-curve +2 ) );

			double d = r.X;
			g.DrawLine( p, (float)( r.X + curve - 1 ), r.Bottom, (float)( r.Width+d - curve + 2 ), r.Bottom );
			g.DrawLine ( p, r.Right, (float)( r.Y + curve -1 ), r.Right, (float)( r.Bottom-curve +2 ) );
			
			// Arc bounds use the diameter. r is a copy, so moving it corner by corner (top-left,
			// top-right, bottom-right, bottom-left) does not affect the caller.
			curve *= 2;
			float l, t, b;
			l = r.X;
			t = (float)( r.Right - curve );
			b = (float)( r.Bottom - curve );
			SizeF s = new SizeF( curve, curve );
			r.Size = s;
			g.DrawArc( p, r, 180, 90 );
			r.X = t;
			g.DrawArc ( p, r, -90, 90 );
			r.Y = b;
			g.DrawArc ( p, r, 0, 90 );
			r.X = l;
			g.DrawArc ( p, r, 90, 90 );
			p.Dispose();
		}
		/// <summary>
		/// The bands extend 2*em beyond r: ab and ac are the outer top-left and bottom-right
		/// corners.
		/// </summary>
		public static void InOutRect ( Graphics g, float em, RectangleF r, Color bc, Color fc, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool @in ) {
			Color[] ca = GetInOutColor( fc, @in );
			SolidBrush b = new SolidBrush( ca[0] );
			double e = em * 2;
			PointF[] p = new PointF[5];
			PointF a, c,
				ab = new PointF( (float)( r.X - e ), (float)( r.Y - e ) ),
				ac = new PointF( (float)( r.Right + e ), (float)( r.Bottom + e ) );
			// c and a are the ends of the rectangle's midline, inset by half the shorter side. The
			// polygon ab, bottom-left, c, a, top-right splits the frame diagonally at the corners.
			if ( (double)r.Height < r.Width ) {
				float t = r.Height * 0.5f;
				c = new PointF( (float)( r.X + t ), (float)( r.Y + t ) );
				a = new PointF( (float)( r.Right - t ), c.Y );
			}
			else {
				float t = r.Width * 0.5f;
				c = new PointF( (float)( r.X + t ), (float)( r.Bottom-t  ) );
				a = new PointF( c.X, (float)( r.Y + t ) );
			}
			p[0] = ab;
			p[1] = ab;
			p[1].X = ab.X ;
			p[1].Y =ac.Y ;
			p[2] = c;
			p[3] = a;
			p[4] = ab;
			p[4].X = ac.X ;
			p[4].Y = ab.Y ;
			g.FillPolygon ( b, p );
			b.Color = ca[3];
			// Swapping the first point from ab to ac turns the same polygon into the bottom-right
			// half.
			p[0] = ac;
			g.FillPolygon( b, p );
			// Insetting the outer corners by em gives the inner band, painted bottom-right then
			// top-left.
			p[0].X =ac.X - em;
			p[0].Y = ac.Y - em ;
			p[1].X = ab.X + em;
			p[1].Y =ac.Y - em ;
			p[4].X = ac.X - em ;
			p[4].Y = ab.Y  + em;
			b.Color = ca[2];
			g.FillPolygon ( b, p );
			p[0].X = ab.X + em;
			p[0].Y = ab.Y + em ;
			b.Color = ca[1];
			g.FillPolygon ( b, p );
			b.Color = bc;
			g.FillRectangle( b, r );
			b.Dispose();
		}
		/// <summary>
		/// Works like InOutRect with an ellipse grown by 2*em on each side, split into halves by
		/// pies.
		/// </summary>
		public static void InOutCrcl( Graphics g, float em, RectangleF r, Color bc, Color fc, 
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		bool @in ) {
			Color[] ca = GetInOutColor( fc, @in );
			SolidBrush s = new SolidBrush( ca[0] );
			double d = em * 4;
			double e = em * 2;
			RectangleF er = new RectangleF( (float)( r.X - e ), (float)
				( r.Y - e ), (float)( r.Width + d ),
				(float)( r.Height + d ) );
			// GDI+ angles run clockwise from the x-axis, so 135 sweeping 180 covers the upper-left
			// half and -45 covers the lower-right.
			g.FillPie( s, er.X, er.Y, er.Width, er.Height, 135, 180 );
			s.Color = ca[3];
			g.FillPie( s, er.X, er.Y, er.Width, er.Height, -45, 180 );

			er = new RectangleF( (float)
				( er.X + em ), (float)
				( er.Y + em ), (float)
				( er.Width - e ), (float)
				( er.Height - e ) );
			s.Color = ca[1];
			g.FillPie( s, er.X, er.Y, er.Width, er.Height, 135, 180 );
			s.Color = ca[2];
			g.FillPie( s, er.X, er.Y, er.Width, er.Height, -45, 180 );
			s.Color = bc;
			g.FillEllipse( s, r );
			s.Dispose();
		}
		/// <summary>
		/// Draws a vertical capsule whose end caps have diameter rArg.Width. With Width 20, Height
		/// 60 and em 2: the top cap square starts 4 above and left of rArg with size 28, and the
		/// bottom one spans Y+36 to Y+64. The body becomes X+2, Y+10, 18 by 42. After the two
		/// insets the caps are 20-wide circles at Y to Y+20 and Y+40 to Y+60.
		/// </summary>
		public static void InOutCvBar ( Graphics g, float em,
			RectangleF rArg, Color bc, Color fc, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		bool @in ) {
			Color[] ca = GetInOutColor( fc, @in );
			float size = (float)( rArg.Width + em * 4 );
			double e = em * 2;
			RectangleF r = new RectangleF( (float)( rArg.X - e ), (float)
				( rArg.Y - e ),size,
				size );
			RectangleF rb = new RectangleF(
				r.X, (float)( rArg.Bottom-size + e ),
				 size, size );
			size = rArg.Width ;
			double height = rArg.Height ;
			double cSize = rArg.Width * 0.5f ;
			rArg = new RectangleF( (float)
				( rArg.X + em ), (float)
				( rArg.Y +cSize ),(float)
				( rArg.Width - em), (float)
				( height - rArg.Width + em ) );
			RectangleF rcent = new RectangleF( (float)
				( r.X + em ), 
				rArg.Y,
				(float)(size * 0.5+e), 
				(float)( rArg.Height ) );
			SolidBrush s = new SolidBrush( ca[0] );
			g.FillPie( s, r.X, r.Y, r.Width, r.Height, 180, 135 );
			g.FillPie( s, rb.X, rb.Y, rb.Width, rb.Height, 135, 45 );
			g.FillRectangle( s, rcent );
			s.Color = ca[3];
			g.FillPie( s, r.X, r.Y, r.Width, r.Height, -45, 45 );
			g.FillPie( s, rb.X, rb.Y, rb.Width, rb.Height, 0, 135 );
			// Moves the side strip to the right edge for the bottom-right color.
			rcent.X = (float)( rcent.Right - em );
			g.FillRectangle( s, rcent );

			r = new RectangleF((float)
				( r.X + em ), (float)
				( r.Y + em ), (float)
				( r.Width - e ), (float)
				( r.Height - e ) );
			rb = new RectangleF( (float)
				( rb.X + em ), (float)
				( rb.Y + em ), (float)
				( rb.Width - e ), (float)
				( rb.Height - e ) );
			rcent.Width = (float)( rcent.Width - em );
			s.Color = ca[2];
			g.FillPie( s, r.X, r.Y, r.Width, r.Height, -45, 45 );
			g.FillPie( s, rb.X, rb.Y, rb.Width, rb.Height, 0, 135 );
			g.FillRectangle( s, rcent );

			s.Color = ca[1];
			g.FillPie( s, r.X, r.Y, r.Width, r.Height, 180, 135 );
			
			g.FillPie( s, rb.X, rb.Y, rb.Width, rb.Height, 135, 45 );

			// Shifts the narrowed strip back left by its own width for the inner top-left band.
			rcent.X = (float)( rcent.X - rcent.Width );
			g.FillRectangle( s, rcent );
			s.Color = bc;
			g.FillRectangle( s, rArg );
			r = new RectangleF( (float)
				( r.X + em ), (float)
				( r.Y + em ), (float)
				( r.Width - e ), (float)
				( r.Height - e ) );
			rb = new RectangleF( (float)
				( rb.X + em ), (float)
				( rb.Y + em ), (float)
				( rb.Width - e ), (float)
				( rb.Height - e ) );
			// The caps, inset a second time to the original width, get their outer halves in bc:
			// the upper half on top and the lower half at the bottom. This finishes the face over
			// the body rectangle.
			g.FillPie( s, r.X, r.Y, r.Width, r.Height, 180, 180 );
			g.FillPie( s, rb.X, rb.Y, rb.Width, rb.Height, 0, 180 );
			s.Dispose();
		}
	}
}
