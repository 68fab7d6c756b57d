using UnityEngine;

public class DoughModifierFn
{
	// Modifier values for vel and height
	const float velDampen = 0.8f;
	const float velSpreadFactor = 0.8f;//nothing scientific, balances out dampening
	
	// Used when sloping the height values
	const float SPIKE_HEIGHT_GRADIENT = 0.1f;
	
	// Stops the dough from being too thin
	const float MIN_DOUGH_THINNESS = 0.06f;
	const float MAX_HEIGHT = 0.1f;
	// The minimum importance given to dough positions behind
	//  the throw (to avoid an erratic comet tail effect)
	const float MIN_THROW = 0.005f;
	
	// Thickness difference before extrapolation on the dough mesh
	//  (hides holes, and makes the dough look more rounded off)
	const float MIN_DOUGH_THICNESS_DROP = 0.001f;
	const float DOUGH_EDGE_DROP = -0.02f;
	
	private static float Abs(float f)
	{
		return Mathf.Abs(f);
	}
	
	/// <summary>
	/// Cheap length estimate: the larger magnitude plus about 0.414 of the smaller. For (3,4) it
	/// gives 4 + 1.24 = 5.24 against a true 5, and it is exact when one component is zero.
	/// </summary>
	public static float LengthOfVector(float x, float y)
	{
		float a = Abs(x);
		float b = Abs(y);
		
		//Sort into the bigger and the smaller value
		float big;
		float small;
		if(a > b)
		{
			big = a;
			small = b;
		}
		else
		{
			big = b;
			small = a;
		}
		
		//Approximation
		return(big + (small*0.41421357f));
	}

	/// <summary>
	/// Heights are one float per vertex and velocities two (x,y) per vertex on a (meshWidth+1) by
	/// (meshHeight+1) grid. Bit 1 of processMode moves velocities, bit 2 smooths heights and bit 4
	/// smooths the mesh. h0 and vel0 are read and changed in place while h1 and vel1 receive the
	/// result.
	/// </summary>
	public unsafe static void ProcessDough(
		int processMode,
		int meshHeight,
		int meshWidth,
		int iterations,
		int velIterations,
		int smoothing,
		ref float[] vel0,
		ref float[] vel1,
		ref float[] h0,
		ref float[] h1,
		float* mesh,
		bool isIcing,
		bool forward,
		ref float mass)
	{
		int idx = 0;
		int vidx = 0;
		int meshHeightV = meshHeight+1;
		int meshWidthV = meshWidth+1;
		
		int meshWidthTwo = meshWidthV*2;
		// Two vertex rows in the interleaved velocity array, so four floats per column.
		int two = meshWidthV*2*2;
		int meshWidthTimesThree = meshWidthV*3;
		
		// Animate vel and height (water)
		int i = 0;
		int maxSize = meshWidthV*meshHeightV;
		vidx = 0;
		idx = 0;
		// Starts h1 as a copy of h0 and vel1 as a damped copy of vel0. For example, vel 1.0
		// becomes 0.8.
		for(i = 0;i < maxSize;i++)
		{
			//height
			h1[idx] = h0[idx];
			//vel
			vel1[vidx] = vel0[vidx]*velDampen;
			vel1[vidx + 1] = vel0[vidx + 1]*velDampen;
			
			idx++;
			vidx += 2;
		}
		
		int SLANTHIGHTHRESHOLDPIXEL = 4;
		if((processMode & 1) != 0)//movement
		{
			// * Move velocities
			int veli = 0;
			for(veli = 0;veli < velIterations;veli++)
			{
				// A forward pass starts at vertex (1,1). A backward pass starts at the last inner
				// vertex of the second-to-last row and walks down and left, so dough is pushed in
				// the order of the sweep.
				idx = (forward?(meshWidthV + 1):(meshWidthV*(meshHeightV-1)-2));
				vidx = idx*2;//reset every overall dough mesh pass
				
				int iStart = (forward?1:meshWidth-1);
				int iEnd = (forward?meshWidth:0);
				int j = (forward?1:(meshHeight-1));
				int jEnd = (forward?meshHeight:0);
				int dir = (forward?1:-1);
				
				for(int vertj = j;vertj != jEnd;vertj += dir)
				{
					for(int verti = iStart;verti != iEnd;verti += dir)
					{
						//currently made so vectors are only positive
						//if vectors are negative then they could be 
						//the velocities from the wrong side
						//this will fix surface contact
						
						if(vel0[vidx] < 0 
						&& verti < SLANTHIGHTHRESHOLDPIXEL)
						{
							vel0[vidx] = 0;
						}
						
						if(vel0[vidx] > 0 
						&& verti >= meshWidth-SLANTHIGHTHRESHOLDPIXEL)
						{
							vel0[vidx] = 0;
						}
						
						if(vel0[vidx + 1] < 0 
						&& vertj < SLANTHIGHTHRESHOLDPIXEL)
						{
							vel0[vidx+1] = 0;
						}
						
						if(vel0[vidx+1] > 0 
						&& vertj >= meshHeight-SLANTHIGHTHRESHOLDPIXEL)
						{
							vel0[vidx+1] = 0;
						}
						
						if(vel0[vidx] != 0 || vel0[vidx + 1] != 0)
						{
							//length of vector from. Approximation used.
							float throwDistance = LengthOfVector(vel0[vidx], vel0[vidx + 1]);
							float noise = 0;
							bool normalised = false;
							// A vertex cannot move more height than it holds. The vector is scaled
							// down so that its length equals h0, and the vertex is then emptied.
							if(throwDistance >= h0[idx])
							{
								float oldNoiseDist = throwDistance;
								noise = h0[idx] - 0.0f;
								throwDistance = noise;
								vel0[vidx] = vel0[vidx]*throwDistance/oldNoiseDist;
								
								vel0[vidx+1] = vel0[vidx+1]*throwDistance/oldNoiseDist;
								
								normalised = true;
							}
							
							if(throwDistance > 0)
							{
								//drop from this heightmap space which is moved
								h0[idx] -= throwDistance;
								//drop from moving heightmap space which is its own calculation
								h1[idx] -= throwDistance;
	
								//angle of moved vector elements
								float dX = vel0[vidx] / throwDistance;
								float dY = vel0[vidx+1] / throwDistance;
								
								if(normalised)
								{
									Global.Assert(h0[idx] == 0, "Not zeroing the height");
								}
								
								
								float amount0 = 0;
								float amount1 = 0;
								float amount2 = 0;
								float amount3 = 0;
								//where will it move
								//have to interpret the angle
								
								//set new heightmap position to send a percentage to
								//with knowledge of where the vector points
								//can id the surrounding 4 spaces sent to
								int otheridx = idx;
								int otherDroppedHeightMap = 0;
								
								//catch velocity exceeding positions and reveal new pos
								if(dX < 0)
								{
									otheridx--;
									dX += 1.0f;
									otherDroppedHeightMap += 1;
								}
								
								if(dY < 0) 
								{
									otheridx -= meshWidthV;
									dY += 1.0f;
									otherDroppedHeightMap += 2;
								}
								
								if(dX < 0 || dX > 1 || dY < 0 || dY > 1)
								{
									Global.DebugLogError("Out of range. dX: "+dX+"   dY: "+dY);
								}
								// These are bilinear weights over the 2x2 cells from otheridx and
								// they sum to 1. With dX=0.5 and dY=0.5 each weight is 0.25.
								amount0 = dX;
								amount1 = 1.0f - dX;
								
								amount2 = amount1*dY;
								amount3 = amount1*(1 - dY);
								float amount5 = amount0*(1 - dY);
								float amount6 = amount0*dY;
								// The weight of the corner that is the source vertex is split
								// three ways among the others. All the thrown height still lands
								// in the 2x2 block, so the total height is conserved.
								switch(otherDroppedHeightMap)
								{
								case 0: 
									//No collisions in bounds. Maintain diagonal transfers for comet tail
									amount3 /= 3;
									amount2 += amount3;
									amount5 += amount3;
									amount6 += amount3;
									amount3 = 0;
									break;
									
								case 1: 
									//x movement only only
									amount5 /= 3;
									amount3 += amount5;
									amount2 += amount5;
									amount6 += amount5;
									amount5 = 0;
									break;
									
								case 2: 
									//y movement only only
									amount2 /= 3;
									amount3 += amount2;
									amount5 += amount2;
									amount6 += amount2;
									amount2 = 0;
									break;
									
								case 3: 
									//diagonal movement only
									amount6 /= 3;
									amount3 += amount6;
									amount2 += amount6;
									amount5 += amount6;
									amount6 = 0;
									break;
								}
								//move height along 4 possible directions
								//assign new space to be occupied
								h1[otheridx] += amount3*throwDistance;
								h1[otheridx+meshWidthV] += amount2*throwDistance;
								h1[otheridx+1] += amount5*throwDistance;
								h1[otheridx + 1 + meshWidthV] += amount6*throwDistance;

								int newVelIdx = otheridx*2;
								// With a single velocity pass the velocity is not spread. The tiny
								// non-zero values mark the touched cells so that the smoothing
								// pass below treats them as moving.
								if(velIterations == 1)
								{
									vel1[newVelIdx] = 0.00000001f;
									vel1[newVelIdx+1] = 0.00000001f;

									
									vel1[newVelIdx+meshWidthTwo] = 0.00000001f;
									vel1[newVelIdx+meshWidthTwo+1] = 0.00000001f;

									vel1[newVelIdx + 2] = 0.00000001f;
									vel1[newVelIdx + 3] = 0.00000001f;


									vel1[newVelIdx + 2 + meshWidthTwo] = 0.00000001f;
									vel1[newVelIdx + 2 + meshWidthTwo + 1] = 0.00000001f;
								}
								else
								{
									//0.8 of velocity is allocated to new dough
									vel1[newVelIdx] += vel0[vidx]*amount3*velSpreadFactor;
									vel1[newVelIdx+1] += vel0[vidx+1]*amount3*velSpreadFactor;
									
									vel1[newVelIdx+meshWidthTwo] += vel0[vidx]*amount2*velSpreadFactor;
									vel1[newVelIdx+meshWidthTwo+1] += vel0[vidx+1]*amount2*velSpreadFactor;
									
									vel1[newVelIdx+2] += vel0[vidx]*amount5*velSpreadFactor;
									vel1[newVelIdx+3] += vel0[vidx+1]*amount5*velSpreadFactor;
									
									vel1[newVelIdx+2+meshWidthTwo] += vel0[vidx]*amount6*velSpreadFactor;
									vel1[newVelIdx+2+meshWidthTwo+1] += vel0[vidx+1]*amount6*velSpreadFactor;
								}
							}
							
						}
						
						if(forward)
						{
							idx ++;
							vidx += 2;
						}
						else
						{
							idx--;
							vidx-=2;
						}
					}
					
					if(forward)
					{
						idx+=2;
						vidx+=4;
					}
					else
					{
						idx-=2;
						vidx-=4;
					}
				}
			}
		}
		
		if((processMode & 2) != 0)//heightmap smoothing
		{
			// Smooth the height
			for(i = 0;i < iterations;i++)
			{
				idx = meshWidthV+1;
				vidx = idx*2;
				int j = 1;
				for(j = 1;j < meshHeight-1;j++)
				{
					int verti = 1;
					for(verti=1;verti < meshWidth;verti++)
					{
						float diff = Mathf.Abs(h1[idx]-h1[idx+1]);
						float diff2 = Mathf.Abs(h1[idx]-h1[idx+meshWidthV]);
						// Vertices are paired with their right neighbour only when both hold
						// dough. Each pair is averaged when the step is steep or there is nearby
						// motion, and the pair's sum stays the same.
						if(h1[idx] > 0 && h1[idx+1] > 0 
								&& verti > 1 && verti < meshWidthV-1)
						{
							if(diff > SPIKE_HEIGHT_GRADIENT
							|| vel1[vidx] != 0 
							|| vel1[vidx+1] != 0
							|| vel1[vidx-1] != 0
							|| vel1[vidx + 2] != 0
							|| vel1[vidx - 2] != 0)
							{
								float average = (h1[idx + 1] - h1[idx]) * 0.5f;
								h1[idx] += average; 
								h1[idx + 1] -= average; 
							}
						}
						
						if(h1[idx] > 0 && h1[idx+meshWidthV] > 0 
								&& j > 1 && j < meshHeightV-1)
						{
							if(diff2 > SPIKE_HEIGHT_GRADIENT
							|| vel1[vidx] != 0 
							|| vel1[vidx+meshWidthTwo] != 0
							|| vel1[vidx-meshWidthTwo] != 0
							|| vel1[vidx + two] != 0
							|| vel1[vidx - two] != 0)
							{
								float average = (h1[idx + meshWidthV] - h1[idx]) * 0.5f;
								h1[idx] += average; 
								h1[idx + meshWidthV] -= average; 
							}
						}
						
						idx ++;
						vidx += 2;
					}
					idx+=2;
					vidx+=4;
				}
			}

			if(isIcing)
			{
				//Hack: Always smooth more on the X axis, to get rid of serrated edge caused by 
				//waves up Y axis.
				
				// Smooth the height
				for(i = 0;i < iterations;i++)
				{
					idx = meshWidthV+1;
					int j = 1;
					for(j = 1;j < meshHeight;j++)
					{
						int verti = 1;
						for(verti=1;verti < meshWidth;verti++)
						{
							float diff = h1[idx]-h1[idx+1];
							// This runs only for icing. It flattens peaks that stand above the
							// next vertex, and 3/4 of the excess goes equally to the two
							// neighbours.
							if(diff > SPIKE_HEIGHT_GRADIENT)
							{
								float anotherAverage = (h1[idx-1] + h1[idx+1])*0.5f;
								float average = (h1[idx] - anotherAverage)*0.75f;
								h1[idx] -= average; 
								average *= 0.5f;
								h1[idx - 1] += average; 
								h1[idx + 1] += average; 
							}
								
							float diff2 = h1[idx]-h1[idx+meshWidthV];
							if(diff2 > SPIKE_HEIGHT_GRADIENT)
							{
								float anotherAverage = (h1[idx-meshWidthV] + h1[idx+meshWidthV])*0.5f;
								float average = (h1[idx] - anotherAverage)*0.75f;
								h1[idx] -= average; 
								average *= 0.5f;
								h1[idx - meshWidthV] += average; 
								h1[idx + meshWidthV] += average; 
							}
								
							idx ++;
						}
						idx+=2;
					}
				}
			}
		}

		//set the new height values into the mesh
		idx = 0;
		int meshidx = 1;
		
		//Note: This value is never used since a DLL rework for Unity 5 libraries.
		//It is retained simply because these functions are very fragile and shouldn't really
		//be tweaked any more than really needs to happen.
		mass = 0;
		
		// Each vertex's height is capped at MAX_HEIGHT and written to its y, the second of the
		// vertex's three floats. Mesh indexing starts at float 1.
		for(i = 0;i < meshWidthV*meshHeightV;i++)
		{
			const float maxThick = MAX_HEIGHT;
			if(h1[idx] > maxThick)
				h1[idx] = maxThick;
		
			*(mesh + meshidx) = h1[idx];
			
			//Hack: Stop borders/cracks appearing when the dough is too thin
			//where it's that thin, set it to negative so it doesn't get drawn at all.
			if(*(mesh + meshidx) <= MIN_DOUGH_THICNESS_DROP)
				*(mesh + meshidx) = DOUGH_EDGE_DROP;


			idx ++;
			meshidx += 3;
		}
		
		//Iterate smoothing to 1 or more mesh elements for lessening
		//irregular artifacts in dough. This is because mesh doesn't always
		//directly translate into the graphic presented on screen for the
		//dough
		if((processMode & 4) != 0 && smoothing >= 1)
		{
			// A smoothing value of 3 gives two passes, 4 gives four passes, and any other value
			// gives one pass.
			int itters;
			if(smoothing == 3) itters = 2;
			else if (smoothing == 4) itters = 4;
			else itters = 1;//m = 1 or default
			
			for(int s = 0;s < itters;s++)
			{
				// This skips the first mesh row and column so that all four neighbours read below
				// exist.
				meshidx = meshWidthTimesThree+3+1;
				int iVar = 1;
				for(iVar = 1;iVar < meshHeight-1;iVar++)
				{
					int verti = 1;
					for(verti=1;verti < meshWidth;verti++)
					{
						switch(smoothing)
						{
						case (int)DoughSmooth.GaussInnerProd:
						case (int)DoughSmooth.GaussInnerSqrtThree:
						case (int)DoughSmooth.GaussRounded:	
							//average of the 4 neighbours to smooth dough mesh after manip
							float gaussCalcValue = (*(mesh + (meshidx-3))
								+ *(mesh + (meshidx+3)) 
								+ *(mesh + (meshidx-meshWidthTimesThree))
								+ *(mesh + (meshidx+meshWidthTimesThree)));
							
							*(mesh + meshidx) = gaussCalcValue * 0.25f;
							
							break;
						case (int)DoughSmooth.GaussTrap:
							//Fill in the spaces between mesh points with a smoothing
							float calcValue = *(mesh + (meshidx-3))
									+ *(mesh + (meshidx+3)) 
									+ *(mesh + (meshidx - meshWidthTimesThree))
									+ *(mesh + (meshidx+meshWidthTimesThree));
							//half of the mesh so far vs half from the 4 neighbour values
							*(mesh + meshidx) = *(mesh + meshidx) * 0.5f + calcValue * 0.125f;
							break;
						}
						
						meshidx += 3;
					}
					// This skips the last and first columns, which are border vertices, when
					// moving to the next row.
					meshidx+=6;
				}
			}
		}
	}
	
	/// <summary>
	/// Follows a one-neighbour strand of dough and folds each tip into its only neighbour. The walk
	/// stops when it reaches a vertex with two or more neighbours. A lone vertex with no neighbours
	/// is spread out instead.
	/// </summary>
	private static void TailRemover(int idx, ref float[] h1, int meshWidthV, int meshHeightV)
	{
		int neighbourCount = 0;
		do
		{
			neighbourCount = 0;
			int neighbourLocation = -1;
			if(h1[idx-meshWidthV] > 0)
			{
				neighbourCount++;
				neighbourLocation = -meshWidthV;
			}
			
			if(h1[idx+1] > 0)
			{
				neighbourCount++;
				neighbourLocation = 1;
			}
			
			if(h1[idx+meshWidthV] > 0)
			{
				neighbourCount++;
				neighbourLocation = meshWidthV;										
			}
			
			if(h1[idx-1] > 0)
			{
				neighbourCount++;
				neighbourLocation = -1;
			}
			
			if(neighbourCount == 1)
			{
				h1[idx + neighbourLocation] += h1[idx];
				h1[idx] = 0;
				idx += neighbourLocation;
				
				if(idx < meshWidthV
				|| idx + meshWidthV > h1.Length)
				{
					neighbourCount = 0;
				}
			}
			else if(neighbourCount == 0)
			{
				float originalHeight = h1[idx];
				
				// These weights sum to 1 (0.19*2 + 0.17*2 + 0.28), so the spread keeps the total
				// height.
				h1[idx-1] = originalHeight*0.19f;
				h1[idx+1] = originalHeight*0.19f;
				h1[idx+meshWidthV] = originalHeight*0.17f;
				h1[idx-meshWidthV] = originalHeight*0.17f;
				h1[idx] = originalHeight*0.28f;
			}
		}while(neighbourCount == 1 && idx >= 0 && idx < meshWidthV*meshHeightV);
	}
}
