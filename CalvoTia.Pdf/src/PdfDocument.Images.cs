/*
 * Turns a device-independent bitmap drawn with a raster operation into a PDF image draw: the
 * source rectangle is copied into a packed RGB or palette-index buffer, plus a separate alpha
 * buffer when the source has one. The buffer is then matched against the shared pict table; a new
 * deflated entry is appended only when no identical one exists, and a "cm … /imgN Do" sequence is
 * written between BeginNonStruct2 and EndNonStruct. WriteImage2 reads a DIB header and bits, and
 * first re-renders formats it cannot read directly through GDI into plain RGB. WriteAlphaImage
 * splits a ready BGRA buffer into colour and alpha. Both advance SubPictId, and when TerPictId is
 * positive they reuse the entry tagged with the same TerPict/SubPict pair, so reuse only lines up
 * if calls arrive in the same order.
 */
using System;
using System.Runtime.InteropServices;

namespace CalvoTia.Pdf
{
	public partial class PdfDocument: DrawingOperations
	{
		/// <summary>
		/// Returns true only when an image reference was written; PATCOPY paints a brush rectangle
		/// and still returns false, and every rejected combination returns false before SubPictId
		/// is advanced.
		/// </summary>
		unsafe internal bool WriteImage2(int SrcX,int SrcY,int SrcWidth,int SrcHeight,int DestX,int DestY,int DestWidth,int DestHeight,IntPtr pInfoPtr,IntPtr pImagePtr,byte[] pImage,int dwRop,int iUsageSrc,bool IsAlphaBlend)
		{
			PdfConverter.ClsPdfOut pPdf=this.pPdf;
			DrawingOperations.BITMAPINFOHEADER bm;
			string s;
			int k,l,m,n,o,p;
			byte r,g,b,a,c;
			byte[] pArray;
			byte[] pAlphaData=null;
			byte[] pStream;
			int len;
			int BitCount=24;
			int StartLeft,StartTop,WidthBytes;
			PdfConverter.RGBQUAD[] pColor=null;
			IntPtr pBitsPtr=IntPtr.Zero;
			PdfConverter.LOGBRUSH lb=new PdfConverter.LOGBRUSH();
			int PictId=-1;
			int AlphaPictId=-1;
			int skip;
			int HeightTo=0;
			bool bBottomUpPict=false;
			bool HasAlphaChannel=false;
			bool bBrushStyleHollow=false;
			bool IsNonStructBegin;

			if(SrcWidth<=0||SrcHeight<=0)
			{
				return false;
			}

			// For alpha blends whose low byte is zero, source alpha is used only when the top byte
			// of dwRop is 1.
			if(IsAlphaBlend&&(dwRop&255)==0)
			{
				HasAlphaChannel=(dwRop>>24)==1;
			}

			if(!IsAlphaBlend&&(dwRop==PATINVERT||dwRop==MERGECOPY||dwRop==PATCOPY))
			{
				// Pattern operations depend on the current brush; a hollow brush means nothing is
				// drawn.
				lb=GetLogBrush(out bBrushStyleHollow);

				if(bBrushStyleHollow)
				{
					return false;
				}

				if(dwRop==PATCOPY)
				{
					IsNonStructBegin=BeginNonStruct();

					WriteColor(lb.lbColor,false);

					// PDF y grows upward, so y and height are negated; DestY=10, DestHeight=20
					// gives "x -10 w -20 re f".
					s=string.Format("{0} {1} {2} {3} re f ",DestX,-DestY,DestWidth,-DestHeight);
					WritePdfText(pPdf,s,false);

					if(IsNonStructBegin)
					{
						EndNonStruct();
					}

					return false;
				}
				else if(lb.lbStyle!=(uint)DrawingOperations.BrushStyle.BS_SOLID)
				{
					return false;
				}
			}

			if(iUsageSrc!=(int)DrawingOperations.DIBColors.DIB_RGB_COLORS)
			{
				return false;
			}

			if(!IsAlphaBlend&&dwRop!=SRCCOPY&&dwRop!=SRCINVERT&&dwRop!=SRCPAINT&&dwRop!=SRCAND&&dwRop!=MERGECOPY&&dwRop!=PATINVERT)
			{
				return false;
			}

			SubPictId++;

			// A positive TerPictId allows reuse of the entry created by the matching call in an
			// earlier pass, which skips decoding the bitmap again.
			if(TerPictId>0)
			{
				for(n=0;n<TotalPicts;n++)
				{
					if(pict[n].pMem!=null&&pict[n].TerPict==TerPictId&&pict[n].SubPict==SubPictId)
					{
						PictId=n;

						break;
					}
				}
			}

			if(PictId<0)
			{
				bm=new DrawingOperations.BITMAPINFOHEADER();
				bm=(DrawingOperations.BITMAPINFOHEADER)Marshal.PtrToStructure(pInfoPtr,typeof(DrawingOperations.BITMAPINFOHEADER));

				int BitCountOrg=bm.biBitCount;

				// Alpha is honoured only for 32-bit sources; otherwise the image is treated as
				// opaque.
				if(HasAlphaChannel&&bm.biBitCount!=32)
				{
					HasAlphaChannel=false;
				}

				bool bReverseOrder=false;

				if(dwRop==PATINVERT)
				{
					// PATINVERT takes its size from the destination, since the pattern covers the
					// whole target rectangle.
					SrcWidth=DestWidth;
					SrcHeight=DestHeight;
				}
				else
				{
					if(bm.biCompression!=(uint)DrawingOperations.DIBCompression.BI_RGB)
					{
						bReverseOrder=true;
					}

					if(!bReverseOrder&&iUsageSrc!=(int)DrawingOperations.DIBColors.DIB_RGB_COLORS)
					{
						bReverseOrder=true;
					}

					// Compressed data and bit counts outside 1, 2, 4, 8 and 24 (or 32 with alpha)
					// are routed through the GDI conversion below.
					if(!bReverseOrder&&bm.biBitCount!=1&&bm.biBitCount!=2&&bm.biBitCount!=4&&bm.biBitCount!=8&&bm.biBitCount!=24&&(!HasAlphaChannel||bm.biBitCount!=32))
					{
						bReverseOrder=true;
					}
				}

				if(bReverseOrder)
				{
					// The conversion loads the DIB into a device-compatible bitmap, then reads it
					// back as uncompressed 24-bit (32-bit with alpha) rows, replacing pImage.
					IntPtr hdc1=DrawingOperations.Win32.GetDC(IntPtr.Zero);
					int hDC1Planes=GetDeviceCaps(hdc1,(int)DrawingOperations.DeviceCaps.PLANES);
					int hDC1BitsPixel=GetDeviceCaps(hdc1,(int)DrawingOperations.DeviceCaps.BITSPIXEL);

					IntPtr hbm2=DrawingOperations.Win32.CreateBitmap(bm.biWidth,bm.biHeight,(uint)hDC1Planes,(uint)hDC1BitsPixel,null);

					if(hbm2==IntPtr.Zero)
					{
						return false;
					}

					if(False(DrawingOperations.Win32.SetDIBits(hdc1,hbm2,0,(uint)bm.biHeight,pImagePtr,pInfoPtr,(uint)(iUsageSrc==(int)DrawingOperations.DIBColors.DIB_PAL_COLORS?1:0))))
					{
						DeleteObject(hbm2);
						DrawingOperations.Win32.ReleaseDC(IntPtr.Zero,hdc1);
						return false;
					}

					int wYDiv1=bm.biHeight;

					bm.biPlanes=1;
					bm.biBitCount=24;
					if(HasAlphaChannel)
					{
						bm.biBitCount=32;
					}
					bm.biCompression=(uint)DrawingOperations.DIBCompression.BI_RGB;
					bm.biSizeImage=0;
					bm.biXPelsPerMeter=0;
					bm.biYPelsPerMeter=0;
					bm.biClrUsed=0;
					bm.biClrImportant=0;

					// The first GetDIBits call has a null buffer and only fills biSizeImage, which
					// sizes the buffer for the second call.
					if(False(DrawingOperations.Win32.GetDIBits(hdc1,hbm2,0,(uint)wYDiv1,null,ref bm,0)))
					{
						return false;
					}

					int BitmapSize1=(int)bm.biSizeImage;
					pImage=new byte[BitmapSize1+1];
					if(False(DrawingOperations.Win32.GetDIBits(hdc1,hbm2,0,(uint)bm.biHeight,pImage,ref bm,0)))
					{
						return false;
					}

					DeleteObject(hbm2);
					DrawingOperations.Win32.ReleaseDC(IntPtr.Zero,hdc1);
				}

				HeightTo=bm.biHeight;

				// A positive biHeight means rows are stored bottom-up; a negative one means
				// top-down, and HeightTo becomes its absolute value.
				if(HeightTo>=0)
				{
					bBottomUpPict=true;
				}
				else
				{
					bBottomUpPict=false;
					HeightTo=-HeightTo;
				}

				if(bm.biBitCount!=0)
				{
					if(SrcWidth>bm.biWidth)
					{
						SrcWidth=bm.biWidth;
					}

					// Clamps the source rectangle inside the bitmap; with biWidth=100, SrcX=80 and
					// SrcWidth=50, SrcX moves back to 50.
					if(SrcX+SrcWidth>bm.biWidth)
					{
						if((SrcX=bm.biWidth-SrcWidth)<0)
						{
							SrcX=0;
						}
					}

					if(SrcHeight>HeightTo)
					{
						SrcHeight=HeightTo;
					}

					if(SrcY+SrcHeight>HeightTo)
					{
						if((SrcY=HeightTo-SrcHeight)<0)
						{
							SrcY=0;
						}
					}
				}

				int HeightStep=1;
				int HeightStep2=SrcHeight;

				// Alpha sources always produce 24-bit colour with a separate alpha buffer. Palette
				// indices are kept only for 1–8 bit data whose operation IsImplementedRop accepts;
				// everything else is expanded to 24-bit RGB.
				if(HasAlphaChannel)
				{
					BitCount=24;
				}
				else
				{
					BitCount=bm.biBitCount;

					if(BitCount<1||BitCount>8||!IsImplementedRop(dwRop))
					{
						BitCount=24;
					}
					else if(PropPictQuality<5&&BitCountOrg>1)
					{
						bool SkipGraphics=PropPictQuality==1||(SrcWidth>700*PropPictQuality&&SrcHeight>700*PropPictQuality);

						if(SkipGraphics)
						{
							// Row thinning keeps every HeightStep-th row. Example: SrcHeight=1000
							// at quality 2 gives a step of 1000/(700*2)+1. Quality 1 adds one
							// more step. HeightStep2 is the number of rows actually kept, and it
							// is stored as the picture height.
							HeightStep=SrcHeight/(700*PropPictQuality)+1;

							if(PropPictQuality==1)
							{
								HeightStep++;
							}

							// Example: SrcHeight=1000 at quality 1 gives HeightStep 1000/700+1+1=3
							// and (999)/3+1=334 kept rows.
							HeightStep2=(SrcHeight-1)/HeightStep+1;
						}
					}
				}

				// Output rows are packed to whole bytes with no padding; SrcWidth=10 gives 5 bytes
				// at 4 bits and 30 bytes at 24 bits. The buffer is sized for every source row,
				// even when rows are thinned.
				WidthBytes=(SrcWidth*BitCount+7)/8;
				pArray=new byte[WidthBytes*SrcHeight];

				if(HasAlphaChannel)
				{
					pAlphaData=new byte[SrcWidth*SrcHeight];
				}
				else
				{
					pAlphaData=null;
				}

				int palNum1;

				// Re-read because the GDI conversion may have changed the bit count.
				BitCountOrg=bm.biBitCount;
				if(BitCountOrg>0&&BitCountOrg<=8)
				{
					// The colour table starts right after the header, with biClrUsed entries, or
					// 1<<bits entries when biClrUsed is zero.
					// Entries whose index lies beyond the current table size keep the default
					// zeroed value.
					pBitsPtr=new IntPtr((long)pInfoPtr+Marshal.SizeOf(bm));

					palNum1=1<<BitCountOrg;
					int palRead=palNum1;

					if(bm.biClrUsed>0&&bm.biClrUsed<palNum1)
					{
						palRead=(int)bm.biClrUsed;
					}

					pColor=new PdfConverter.RGBQUAD[palNum1];

					for(n=0;n<palNum1;n++)
					{
						pColor[n]=new PdfConverter.RGBQUAD();
						if(n<palRead)
						{
							pColor[n]=(PdfConverter.RGBQUAD)Marshal.PtrToStructure(new IntPtr((long)pBitsPtr+n*Marshal.SizeOf(pColor[n])),typeof(PdfConverter.RGBQUAD));
						}
					}
				}

				// Palette indices are replaced by the first system colours, up to MaxSysColors of
				// them.
				if(iUsageSrc==(int)DrawingOperations.DIBColors.DIB_PAL_INDICES)
				{
					if(pColor!=null)
					{
						palNum1=(1<<BitCountOrg);

						if(palNum1>MaxSysColors)
						{
							palNum1=MaxSysColors;
						}

						for(n=0;n<palNum1;n++)
						{
							pColor[n]=SysColor[n];
						}
					}
				}

				// o is the write offset in pArray and p the write offset in pAlphaData.
				p=0;
				o=0;

				int DWORDSIZE=4;

				int SrcWidthBytes=(bm.biBitCount*bm.biWidth+7)/8;
				// DIB rows are padded to a multiple of four bytes; 5 pixels at 24 bits use 15
				// bytes but occupy 16.
				int WidthBytesDivDword=DWORDSIZE*((SrcWidthBytes+DWORDSIZE-1)/(DWORDSIZE));

				for(m=SrcY;m<SrcY+SrcHeight;m++)
				{
					if(bBottomUpPict)
					{
						// In a bottom-up bitmap, logical row m is stored at physical row
						// biHeight-1-m.
						StartTop=WidthBytesDivDword*(bm.biHeight-1-m);
					}
					else
					{
						StartTop=WidthBytesDivDword*m;
					}

					if(bm.biBitCount==0)
					{
						for(l=SrcX;l<SrcX+SrcWidth;l++)
						{
							int DestX_=DestX+(l-SrcX);
							int DestY_=DestY+(m-SrcY);
							// With no bit count, each pixel is produced by SetBitmapPixel from a
							// black source and the brush colour; it returns the advanced output
							// offset.
							o=SetBitmapPixel(pArray,o,DestX_,DestY_,0,0,0,lb.lbColor,dwRop);
						}
					}
					else if(bm.biBitCount>0&&bm.biBitCount<8)
					{
						if(IsImplementedRop(dwRop))
						{
							// In the packed path, each row copies WidthBytes bytes starting at bit
							// SrcX*biBitCount of the row, shifted so the kept bytes begin at
							// column SrcX.
							int BitOffset=SrcX*bm.biBitCount;
							int ByteStart=StartTop+BitOffset/8;
							int BitShift=BitOffset%8;

							for(l=0;l<WidthBytes;l++)
							{
								// Example: 1-bit data with SrcX=3 gives BitShift 3, so each output
								// byte is the current byte shifted left 3, cut to 8 bits by the
								// cast, joined with the top 3 bits of the next byte.
								int v=pImage[ByteStart+l]<<BitShift;

								if(BitShift!=0&&ByteStart+l+1<pImage.Length)
								{
									v|=pImage[ByteStart+l+1]>>(8-BitShift);
								}

								pArray[o+l]=(byte)v;
							}

							o+=WidthBytes;

							// Together with the loop increment, this advances m by HeightStep, so
							// only every HeightStep-th row is copied.
							if(HeightStep>1)
							{
								m+=(HeightStep-1);
							}
						}
						else
						{
							// c becomes the pixel mask, for example 15 for 4 bits, and tmp3 the
							// number of pixels per byte.
							c=0;

							for(k=0;k<bm.biBitCount;k++)
							{
								c+=(byte)(1<<k);
							}

							int tmp3=8/bm.biBitCount;

							for(l=SrcX;l<SrcX+SrcWidth;l++)
							{
								a=pImage[StartTop+l/tmp3];
								StartLeft=l%tmp3;
								// The leftmost pixel sits in the high bits; at 4 bits, pixel 5 is
								// in byte 2 with a shift of 0, so it is the low nibble.
								StartLeft=tmp3-1-StartLeft;
								skip=StartLeft*bm.biBitCount;
								a=(byte)(a >> skip);
								StartLeft=a&c;

								if(IsImplementedRop(dwRop))
								{
									pArray[o]=pColor[StartLeft].rgbRed;
									o++;
									pArray[o]=pColor[StartLeft].rgbGreen;
									o++;
									pArray[o]=pColor[StartLeft].rgbBlue;
									o++;
								}
								else
								{
									int DestX_=DestX+(l-SrcX);
									int DestY_=DestY+(m-SrcY);
									o=SetBitmapPixel(pArray,o,DestX_,DestY_,pColor[StartLeft].rgbRed,pColor[StartLeft].rgbGreen,pColor[StartLeft].rgbBlue,lb.lbColor,dwRop);
								}
							}
						}
					}
					else if(bm.biBitCount==8)
					{
						if(IsImplementedRop(dwRop))
						{
							for(l=SrcX;l<SrcX+SrcWidth;l++)
							{
								// At 8 bits, implemented operations copy palette indices
								// unchanged; the palette itself is stored with the entry.
								pArray[o]=pImage[StartTop+l];
								o++;
							}

							if(HeightStep>1)
							{
								m+=(HeightStep-1);
							}
						}
						else
						{
							for(l=SrcX;l<SrcX+SrcWidth;l++)
							{
								StartLeft=pImage[StartTop+l];
								int DestX_=DestX+(l-SrcX);
								int DestY_=DestY+(m-SrcY);
								o=SetBitmapPixel(pArray,o,DestX_,DestY_,pColor[StartLeft].rgbRed,pColor[StartLeft].rgbGreen,pColor[StartLeft].rgbBlue,lb.lbColor,dwRop);
							}
						}
					}
					else if(bm.biBitCount==24)
					{
						int Roundup=8;
						int RoundupHalf=Roundup/2;

						StartLeft=SrcX*3;

						for(l=SrcX;l<SrcX+SrcWidth;l++)
						{
							// DIB pixels are stored blue, green, red; the output order is red,
							// green, blue.
							b=pImage[StartTop+StartLeft];
							StartLeft++;
							g=pImage[StartTop+StartLeft];
							StartLeft++;
							r=pImage[StartTop+StartLeft];
							StartLeft++;

							if(IsImplementedRop(dwRop))
							{
								pArray[o]=r;
								o++;
								pArray[o]=g;
								o++;
								pArray[o]=b;
								o++;

								// Rounds each channel to the nearest multiple of 8 so that
								// near-equal shades become identical bytes: 99 becomes 96, 100
								// becomes 104, and anything from 251 up becomes 255.
								if(PropRoundImageData)
								{
									for(k=0;k<3;k++)
									{
										c=pArray[o-k-1];

										if(c>=255-RoundupHalf)
										{
											pArray[o-k-1]=255;
										}
										else
										{
											pArray[o-k-1]=(byte)((c+(byte)(RoundupHalf))/(byte)(Roundup)*(byte)(Roundup));
										}
									}
								}
							}
							else
							{
								int DestX_=DestX+(l-SrcX);
								int DestY_=DestY+(m-SrcY);
								o=SetBitmapPixel(pArray,o,DestX_,DestY_,r,g,b,lb.lbColor,dwRop);
							}
						}
					}
					else
					{
						// Reached for 32-bit BGRA data, which by this point carries alpha.
						int Roundup=8;
						int RoundupHalf=Roundup/2;

						StartLeft=SrcX*4;

						for(l=SrcX;l<SrcX+SrcWidth;l++)
						{
							b=pImage[StartTop+StartLeft];
							StartLeft++;
							g=pImage[StartTop+StartLeft];
							StartLeft++;
							r=pImage[StartTop+StartLeft];//R
							StartLeft++;
							a=pImage[StartTop+StartLeft];//A
							StartLeft++;

							// Undoes premultiplied alpha by scaling with 256/a; r=64 with a=128
							// gives 16384/128=128. Fully transparent and fully opaque pixels are
							// left unchanged.
							if(a!=0&&a!=255)
							{
								int PixelR=(r << 8)/ a;
								int PixelG=(g << 8)/ a;
								int PixelB=(b << 8)/ a;

								//R≦255で抑制
								r=PixelR<=255?(byte)PixelR:(byte)255;
								g=PixelG<=255?(byte)PixelG:(byte)255;
								b=PixelB<=255?(byte)PixelB:(byte)255;
							}

							pArray[o]=r;//R
							o++;
							pArray[o]=g;//G
							o++;
							pArray[o]=b;//B
							o++;
							pAlphaData[p]=a;//A
							p++;

							if(PropRoundImageData)
							{
								for(k=0;k<3;k++)
								{
									c=pArray[o-k-1];

									if(c>=255-RoundupHalf)
									{
										pArray[o-k-1]=255;
									}
									else
									{
										pArray[o-k-1]=(byte)((c+(byte)(RoundupHalf))/(byte)(Roundup)*(byte)(Roundup));
									}
								}
							}
						}
					}
				}

				// HeightTo now holds the number of output bytes written.
				HeightTo=o;

				if(HasAlphaChannel)
				{
					// On this path every pixel takes 3 bytes and no rows are thinned, so
					// HeightTo/3 is the pixel count handed to MakeAlphaPictId.
					AlphaPictId=MakeAlphaPictId(pAlphaData,HeightTo/3,SrcWidth,HeightStep2);
				}
				else
				{
					AlphaPictId=-1;
				}

				PictId=-1;

				// An existing entry is reused only if its byte count, presence of a palette,
				// palette RGB values, alpha entry and every data byte all match; entries that are
				// themselves alpha channels are skipped.
				for(n=0;n<TotalPicts;n++)
				{
					if(pict[n].pMemSize==HeightTo&&pict[n].pMem!=null&&!pict[n].IsAlphaChannel)
					{
						if((pColor==null)!=(pict[n].pColor==null))
						{
							continue;
						}

						if(pColor!=null)
						{
							if(pColor.Length!=pict[n].pColor.Length)
							{
								continue;
							}

							for(k=0;k<pColor.Length&&pict[n].pColor[k].rgbRed==pColor[k].rgbRed&&pict[n].pColor[k].rgbGreen==pColor[k].rgbGreen&&pict[n].pColor[k].rgbBlue==pColor[k].rgbBlue;k++);

							if(k!=pColor.Length)
							{
								continue;
							}
						}

						if(pict[n].AlphaPictId!=AlphaPictId)
						{
							continue;
						}

						for(k=0;k<HeightTo&&pict[n].pMem[k]==pArray[k];k++);

						if(k==HeightTo)
						{
							PictId=n;

							break;
						}
					}
				}

				if(PictId<0)
				{
					pStream=SsDeflate(pArray,HeightTo,out len,true);

					if(TotalPicts>=MaxPicts)
					{
						// A full table grows by a quarter; when that does not exceed TotalPicts
						// (for example MaxPicts=0), it grows to TotalPicts+10 instead. One extra
						// slot is always allocated.
						k=MulDiv(MaxPicts,5,4);

						if(k<=TotalPicts)
						{
							k=TotalPicts+10;
						}

						if(pict==null)
						{
							pict=new PdfConverter.ClsPdfPict[k+1];
						}
						else
						{
							pict= ReAlloc(pict, k + 1);
						}

						if(pict==null)
						{
							PrintError(23,"DoStretchDiBits");

							return false;
						}

						MaxPicts=k;
					}

					pict[TotalPicts]=new PdfConverter.ClsPdfPict();
					pict[TotalPicts].pStream=pStream;
					pict[TotalPicts].len=len;
					pict[TotalPicts].pMem=pArray;
					pict[TotalPicts].pMemSize=HeightTo;
					pict[TotalPicts].width=SrcWidth;
					// The stored height is the number of kept rows, which is smaller than
					// SrcHeight when rows are thinned.
					pict[TotalPicts].height=HeightStep2;
					pict[TotalPicts].BitCount=BitCount;
					pict[TotalPicts].TerPict=TerPictId;
					pict[TotalPicts].SubPict=SubPictId;
					pict[TotalPicts].IsXparent=PictXparent;
					pict[TotalPicts].XparentColor=PictXparentColor;
					pict[TotalPicts].HasAlphaChannel=HasAlphaChannel;
					pict[TotalPicts].AlphaPictId=AlphaPictId;
					pict[TotalPicts].IsAlphaChannel=false;
					pict[TotalPicts].IsJpeg=false;

					// The palette is attached only when the stored data holds indices rather than
					// RGB.
					if(BitCount>0&&BitCount<=8)
					{
						pict[TotalPicts].pColor=pColor;
					}

					pict[TotalPicts].obj=-1;

					PictId=TotalPicts;
					TotalPicts++;
				}
			}

			// Images with a separate alpha entry are drawn without a blend state, because zeroing
			// dwRop stops every gs branch below.
			if(pict[PictId].HasAlphaChannel&&pict[PictId].AlphaPictId>=0)
			{
				dwRop=0;//処理指定無し
			}

			IsNonStructBegin=BeginNonStruct2(false);

			if(dwRop==SRCAND)
			{
				WritePdfText(pPdf,"/SRCAND gs ",false);
			}
			else if(dwRop==SRCPAINT)
			{
				WritePdfText(pPdf,"/SRCPAINT gs ",false);
			}
			else if(dwRop==1)
			{
				// dwRop values 1 and 2 are passed in by the caller and select named graphics
				// states directly.
				WritePdfText(pPdf,"/SSMULT gs ",false);
			}
			else if(dwRop==2)
			{
				WritePdfText(pPdf,"/SSDIFF gs ",false);
			}
			else if(dwRop==PATINVERT)
			{
				WritePdfText(pPdf,"/PATINVERT gs ",false);
			}

			// Maps the image unit square onto the destination with the y axis flipped; DestX=10,
			// DestY=20, width 100 and height 50 give "100 0 0 50 10 -70 cm".
			s=string.Format("{0} 0 0 {1} {2} {3} cm ",DestWidth,DestHeight,DestX,-(DestY+DestHeight));
			WritePdfText(pPdf,s,false);

			// The XObject name is built from the table index, so each index must stay fixed once
			// it has been written.
			s=string.Format("/img{0} Do ",PictId);
			WritePdfText(pPdf,s,false);

			if(IsNonStructBegin)
			{
				EndNonStruct();
			}

			return true;
		}

		/// <summary>
		/// AlphaPictData holds SrcWidth*SrcHeight pixels of four bytes each, in blue, green, red,
		/// alpha order. Colour is copied without un-premultiplying, unlike the 32-bit path of
		/// WriteImage2.
		/// </summary>
		internal bool WriteAlphaImage(PdfConverter.StrPdfAlphaPict AlphaPict,byte[] AlphaPictData)
		{
			PdfConverter.ClsPdfOut pPdf=this.pPdf;
			string s;
			int i,j,k,l;
			byte[] pAlphaData;
			byte[] pBitmapData;
			byte[] pStream=null;
			int PictId=-1;

			if(AlphaPict.SrcWidth<=0||AlphaPict.SrcHeight<=0)
			{
				return false;
			}

			SubPictId++;

			if(TerPictId>0)
			{
				for(i=0;i<TotalPicts;i++)
				{
					// Unlike WriteImage2, this lookup excludes JPEG entries rather than checking
					// for stored pixel data.
					if(!pict[i].IsJpeg&&pict[i].TerPict==TerPictId&&pict[i].SubPict==SubPictId)
					{
						PictId=i;

						break;
					}
				}
			}

			if(PictId<0)
			{
				int AlphaPictSize=AlphaPict.SrcWidth*AlphaPict.SrcHeight;
				pAlphaData=new byte[AlphaPictSize];
				pBitmapData=new byte[AlphaPictSize*3];

				for(i=0;i<AlphaPictSize;i++)
				{
					k=i*4;
					// The fourth byte of each pixel goes to the alpha buffer; the colour bytes are
					// reordered into red, green, blue.
					pAlphaData[i]=AlphaPictData[k+3];
					byte b=AlphaPictData[k];
					byte g=AlphaPictData[k+1];
					byte r=AlphaPictData[k+2];
					l=i*3;
					pBitmapData[l  ]=r;
					pBitmapData[l+1]=g;
					pBitmapData[l+2]=b;

					// Uses the same rounding to multiples of 8 as WriteImage2; for example 130
					// becomes 128.
					if(PropRoundImageData)
					{
						int Roundup=8;
						int RoundupHalf=Roundup/2;

						for(j=0;j<3;j++)
						{
							if(pBitmapData[l+j]>=255-RoundupHalf)
							{
								pBitmapData[l+j]=255;
							}
							else
							{
								pBitmapData[l+j]=(byte)((pBitmapData[l+j]+RoundupHalf)/Roundup*Roundup);
							}
						}
					}
				}

				int AlphaPictId=MakeAlphaPictId(pAlphaData,AlphaPictSize,AlphaPict.SrcWidth,AlphaPict.SrcHeight);
				byte[] pArray=pBitmapData;
				int len=AlphaPictSize*3;
				PictId=-1;

				// Output is always 24-bit here, so matching needs no palette check, only the byte
				// count, alpha entry and data bytes.
				for(i=0;i<TotalPicts;i++)
				{
					if(pict[i].pMemSize==len&&pict[i].pMem!=null&&!pict[i].IsAlphaChannel)
					{
						if(pict[i].AlphaPictId!=AlphaPictId)
						{
							continue;
						}

						for(j=0;j<len&&pict[i].pMem[j]==pArray[j];j++);

						if(j==len)
						{
							PictId=i;

							break;
						}
					}
				}

				int Length;

				if(PictId<0)
				{
					pStream=SsDeflate(pArray,len,out Length,true);

					// Uses the same growth rule as WriteImage2: a quarter more, or TotalPicts+10
					// if that is not larger.
					if(TotalPicts>=MaxPicts)
					{
						j=MulDiv(MaxPicts,5,4);

						if(j<=TotalPicts)
						{
							j=TotalPicts+10;
						}

						if(pict==null)
						{
							pict=new PdfConverter.ClsPdfPict[j+1];
						}
						else
						{
							pict= ReAlloc(pict, j + 1);
						}

						if(pict==null)
						{
							PrintError(23,"WriteAlphaImage");

							return false;
						}

						MaxPicts=j;
					}

					pict[TotalPicts]=new PdfConverter.ClsPdfPict();
					pict[TotalPicts].pStream=pStream;
					pict[TotalPicts].len=Length;
					pict[TotalPicts].pMem=pArray;
					pict[TotalPicts].pMemSize=len;
					pict[TotalPicts].width=AlphaPict.SrcWidth;
					pict[TotalPicts].height=AlphaPict.SrcHeight;
					pict[TotalPicts].BitCount=24;
					pict[TotalPicts].TerPict=TerPictId;
					pict[TotalPicts].SubPict=SubPictId;
					pict[TotalPicts].HasAlphaChannel=true;
					pict[TotalPicts].AlphaPictId=AlphaPictId;
					pict[TotalPicts].IsAlphaChannel=false;
					pict[TotalPicts].IsJpeg=false;
					pict[TotalPicts].obj=-1;
					PictId=TotalPicts;
					TotalPicts++;
				}
			}

			bool IsNonStructBegin=BeginNonStruct2(false);

			// Same transform as in WriteImage2: the unit square is mapped onto the destination
			// with y negated.
			s=String.Format("{0} 0 0 {1} {2} {3} cm ",AlphaPict.DestWidth,AlphaPict.DestHeight,AlphaPict.DestX,-(AlphaPict.DestY+AlphaPict.DestHeight));
			WritePdfText(pPdf,s,false);

			s=String.Format("/img{0} Do ",PictId);
			WritePdfText(pPdf,s,false);

			if(IsNonStructBegin)
			{
				EndNonStruct();
			}

			return true;
		}
	}
}
